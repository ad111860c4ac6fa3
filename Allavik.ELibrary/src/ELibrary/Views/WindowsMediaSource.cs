using Allavik.ELibrary.DigitalRights.Fasoo;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using System;
using System.ComponentModel;

namespace Allavik.ELibrary.Views
{
	/// <summary>
	/// Windows Media 형식의 전자책 <see cref="MediaSource"/>입니다.
	/// </summary>
	public class WindowsMediaSource : MediaSource
	{
		/// <summary>
		/// 컨텐츠 대여 정보로부터 Windows Media 형식 컨텐츠의 <see cref="MediaSource"/>를 생성합니다.
		/// </summary>
		/// <param name="rental">컨텐츠 대여 정보</param>
		/// <param name="media">미디어 정보</param>
		/// <param name="progress">진행 상태 모니터</param>
		/// <returns>Windows Media 형식 컨텐츠의 <see cref="MediaSource"/></returns>
		/// <exception cref="ArgumentNullException"><para><paramref name="rental"/>가 <c>null</c>인 경우</para></exception>
		/// <exception cref="ArgumentNullException"><para><paramref name="media"/>가 <c>null</c>인 경우</para></exception>
		/// <exception cref="ArgumentNullException"><para><paramref name="progress"/>가 <c>null</c>인 경우</para></exception>
		public static WindowsMediaSource Create(IContentRental rental, IMedia media, IProgressMonitor progress)
		{
			bool isLicensed = false;
			if (rental == null) {
				throw Error.ArgumentNull("rental");
			}
			if (media == null) {
				throw Error.ArgumentNull("media");
			}
			if (progress == null) {
				throw Error.ArgumentNull("progress");
			}

			#region Data Constraints

			// Null, not an exception, means the source cannot be prepared now: no user is signed
			// in, the download failed, the licence was refused or the operation was cancelled.
			var service = ApplicationServiceManager.Get<IServiceManager>();
			if (service == null || service.CurrentUser == null) {
				return null;
			}

			#endregion Data Constraints

			var user = service.CurrentUser;

			var content = rental.Content;
			var contentIdentity = (ContentIdentifier)content.ContentId;

			var path = service.DownloadMediaIfNeed(content, media, progress);
			if (path == null) {
				return null;
			}
			// Cancellation is checked after each long step so a cancelled request never yields a
			// source.
			if (progress.CancellationToken.IsCancellationRequested) {
				return null;
			}

			// WindowsMediaId is read only from the concrete Media type; any other IMedia
			// implementation yields null here.
			var winmediaContentId = (media as Models.Service.Media == null) ? null : ((Models.Service.Media)media).WindowsMediaId;

			if (progress.CancellationToken.IsCancellationRequested) {
				return null;
			}
			// Only media whose DrmProvider is "msdrm" (any case) needs a licence; every other
			// provider goes straight on to playback with the downloaded file.
			if ("msdrm".Equals(media.DrmProvider, StringComparison.OrdinalIgnoreCase)) {
				if (winmediaContentId != null) {
					isLicensed = FasooDigitalRightsManager.GetMsDrmLisence(
						contentId: winmediaContentId,
						userId: user.Name,
						fileName: path,
						barcode: contentIdentity.Barcode,
						subBarcode: contentIdentity.SubBarcode,
						serviceId: user.ServiceId,
						orderNo: rental.RentalId.ToString(),
						progress: progress);
				}
				// With "msdrm" media that is not a Media instance, or has no WindowsMediaId, no
				// licence is requested, so isLicensed stays false and null is returned.
				if (!isLicensed) {
					return null;
				}
			}

			if (progress.CancellationToken.IsCancellationRequested) {
				return null;
			}
			return new WindowsMediaSource(content, media, path);
		}

		/// <summary>
		/// Designer 지원을 위한 기본자를 초기화합니다.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public WindowsMediaSource()
		{
			this.content = null;
			this.media = null;
		}

		/// <summary>
		/// RelativeOrAbsolute lets the Uri accept a path that is not rooted as well as an absolute
		/// one.
		/// </summary>
		private WindowsMediaSource(IContent content, IMedia media, string path)
			: base(new Uri(path, System.UriKind.RelativeOrAbsolute))
		{
			this.content = content;
			this.media = media;
		}

		private IContent content;
		private IMedia media;

		/// <summary>
		/// 컨텐츠 정보를 가져옵니다.
		/// </summary>
		public override IContent Content { get { return content; } }

		/// <summary>
		/// 미디어 정보를 가져옵니다.
		/// </summary>
		public IMedia Media { get { return media; } }
	}
}

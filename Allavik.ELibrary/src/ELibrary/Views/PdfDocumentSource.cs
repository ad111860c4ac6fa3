using System;
using System.ComponentModel;
using System.IO;
using Allavik.ELibrary.DigitalRights.Fasoo;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.ViewModels.Bookstand;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Views
{
    /// <summary>
    /// PDF 문서 원본을 나타냅니다.
    /// </summary>
    /// <seealso cref="DocumentSource" />
    /// <seealso cref="Allavik.ELibrary.ViewModels.Bookstand.IPdfDocumentSource" />
    public class PdfDocumentSource : DocumentSource, IPdfDocumentSource
    {
        IContent content;
        IMedia media;
        string bookmarkFileName;

        /// <summary>
        /// 문서와 연관된 콘텐츠 정보를 가져옵니다.
        /// </summary>
        public override IContent Content
        {
            get { return this.content; }
        }

        /// <summary>
        /// 문서와 연관된 미디어 원본 정보를 가져옵니다.
        /// </summary>
        public IMedia Media
        {
            get { return this.media; }
        }

        /// <summary>
        /// 북마크 파일 이름(확장자 제외 전체 경로)을 가져옵니다. 뷰어가 <c>_PDF.xml</c>을 덧붙여 씁니다.
        /// </summary>
        public string BookmarkFileName
        {
            get { return this.bookmarkFileName; }
        }

        /// <summary>
        /// <see cref="PdfDocumentSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfDocumentSource() : base()
        {
        }

        private PdfDocumentSource(IContent content, IMedia media, IContentAccess access, string contentPath, string bookmarkFileName)
            : base(content, media, access, access.Detach(), contentPath)
        {
            this.content = content;
            this.media = media;
            this.bookmarkFileName = bookmarkFileName;
        }

        /// <summary>
        /// 디지털 권한 관리자로부터 문서를 다운로드하여 <see cref="PdfDocumentSource"/> 형식의 개체를 만듭니다.
        /// 사용자가 없거나, 다운로드하지 못했거나, 취소되면 <c>null</c>을 반환합니다.
        /// </summary>
        /// <param name="rental">다운로드 할 문서에 대한 콘텐츠 대여 정보입니다.</param>
        /// <param name="media">다운로드 할 문서를 나타내는 콘텐츠 미디어 원본 정보입니다.</param>
        /// <param name="progress">데이터의 다운로드 진행 상태를 수신하는 인터페이스입니다.</param>
        public static PdfDocumentSource Create(IContentRental rental, IMedia media, IProgressMonitor progress)
        {
            if (rental == null) { throw Error.ArgumentNull("rental"); }
            if (media == null) { throw Error.ArgumentNull("media"); }
            if (progress == null) { throw Error.ArgumentNull("progress"); }

            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceManager == null || serviceManager.CurrentUser == null)
            {
                return null;
            }

            var user = serviceManager.CurrentUser;
            var content = rental.Content;
            var contentId = (ContentIdentifier)content.ContentId;
            var contentPath = serviceManager.DownloadMediaIfNeed(content, media, progress);
            if (contentPath == null || progress.CancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Same naming as the ePub source: rental id and barcodes in the download folder.
            string bookmarkFileName = Path.Combine(
                Path.GetDirectoryName(contentPath),
                string.Format("{0}{1}{2}", rental.RentalId.ToString(), contentId.Barcode, contentId.SubBarcode));

            IContentAccess contentAccess = FasooDigitalRightsManager.GetContentAccess(
                serviceId: user.ServiceId,
                userId: user.Name,
                barcode: contentId.Barcode,
                subBarcode: contentId.SubBarcode,
                orderId: rental.RentalId.ToString(),
                path: contentPath,
                usage: ContentUsage.Download,
                progress: progress);

            if (progress.CancellationToken.IsCancellationRequested)
            {
                contentAccess.Dispose();
                return null;
            }

            try
            {
                return new PdfDocumentSource(content, media, contentAccess, contentPath, bookmarkFileName);
            }
            catch (Exception e)
            {
                contentAccess.Dispose();
                throw Error.Aggregate(e);
            }
        }
    }
}

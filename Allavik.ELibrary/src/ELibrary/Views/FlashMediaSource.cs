/*
 * Builds a playable media source for a rented item: it downloads the media file when needed, then
 * opens rights-managed play access to that file. Create returns null when there is no current
 * user, when the download gives no path, or when cancellation is requested before or after access
 * is opened. Access already opened is disposed on those exits and when construction fails. The
 * constructor hands the access object to the base MediaSource twice, once through Detach and once
 * as itself, and keeps it with the content and media.
 */
namespace Allavik.ELibrary.Views
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Threading;
    using Allavik.ELibrary.DigitalRights.Fasoo;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;

    public class FlashMediaSource : MediaSource
    {
        private IContent content;
        private IMedia media;
        private IContentAccess access;

        public override IContent Content
        {
            get { return this.content; }
        }

        public IMedia Media
        {
            get { return this.media; }
        }

        /// <summary>
        /// Detach is called on access before the base constructor runs, so a null access fails here
        /// with a NullReferenceException.
        /// </summary>
        public FlashMediaSource(IContent content, IMedia media, IContentAccess access)
            : base(access.Detach(), access)
        {
            this.content = content;
            this.media = media;
            this.access = access;
        }

        public static FlashMediaSource Create(IContentRental rental, IMedia media, IProgressMonitor progress)
        {
            if (rental == null) { throw Error.ArgumentNull("rental"); }
            if (media == null) { throw Error.ArgumentNull("media"); }
            if (progress == null) { throw Error.ArgumentNull("progress"); }
            Contract.EndContractBlock();

            // The current user's ServiceId and Name identify the account to the rights manager
            // below.
            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceManager == null || serviceManager.CurrentUser == null)
            {
                return null;
            }
            var user = serviceManager.CurrentUser;
            var content = rental.Content;
            // The cast requires the rental's content id to be a ContentIdentifier; its Barcode and
            // SubBarcode pick the item for access.
            ContentIdentifier contentId = (ContentIdentifier)content.ContentId;

            var path = serviceManager.DownloadMediaIfNeed(content, media, progress);
            if (path == null)
            {
                return null;
            }

            IContentAccess contentAccess;
            // Checked before access is opened, so a cancelled download never opens rights access.
            if (progress.CancellationToken.IsCancellationRequested) { return null; }
            contentAccess = FasooDigitalRightsManager.GetContentAccess(
                serviceId: user.ServiceId,
                userId: user.Name,
                barcode: contentId.Barcode,
                subBarcode: contentId.SubBarcode,
                orderId: rental.RentalId.ToString(),
                path: path,
                usage: ContentUsage.Play,
                progress: progress
                );
            // From here on, contentAccess must be disposed on every exit that does not hand it to
            // a FlashMediaSource.
            if (progress.CancellationToken.IsCancellationRequested) { contentAccess.Dispose(); return null; }

            FlashMediaSource result;
            try
            {
                result = new FlashMediaSource(content, media, contentAccess);
            }
            catch (Exception ex)
            {
                // The failed constructor never took ownership, so the access is released here
                // before the exception is rethrown wrapped by Error.Aggregate.
                contentAccess.Dispose();
                throw Error.Aggregate(ex);
            }

            return result;
        }
    }
}

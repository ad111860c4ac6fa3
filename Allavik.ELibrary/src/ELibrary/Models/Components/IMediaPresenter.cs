/*
 * Declares an application service with a single Present call that takes a content rental, a media
 * item and a progress monitor.
 */
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Pattern.Mvvm;


namespace Allavik.ELibrary.Models.Components
{
    public interface IMediaPresenter : IApplicationService
    {
        void Present(IContentRental rental, IMedia media, IProgressMonitor progress);
    }
}

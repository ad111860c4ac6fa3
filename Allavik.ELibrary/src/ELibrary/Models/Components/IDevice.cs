/*
 * Describes a named, equatable device with vendor and product identifiers, free and full disk
 * sizes, and an image object. It also has a check for whether a content and media pair can be
 * transferred, and an awaitable Transfer that takes a progress monitor.
 */
using System;
using Allavik.ELibrary.Models.Service;
using System.Threading.Tasks;
using Allavik.Pattern.Mvvm;


namespace Allavik.ELibrary.Models.Components
{
    public interface IDevice : INamed, IEquatable<IDevice>
    {
        string VendorName { get; }

        int VendorId { get; }

        int ProductID { get; }

        long FreeDiskSize { get; }

        long FullDiskSize { get; }

        Object DeviceImageSource { get; }

        bool CanTransfer(IContent content, IMedia media);

        Task Transfer(IContentRental rental, IMedia media, IProgressMonitor progress);

    }
}

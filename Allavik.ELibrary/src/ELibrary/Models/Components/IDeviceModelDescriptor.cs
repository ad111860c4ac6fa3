namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// A reader model a service supports.
    /// </summary>
    public interface IDeviceModelDescriptor
    {
        string Name { get; }

        string VendorName { get; }

        int VendorId { get; }

        int ProductID { get; }

        SupportedMediaTypes SupportedMediaTypes { get; }

        /// <summary>
        /// The folder on the reader's drive that books are written to; null or empty for the drive's root.
        /// </summary>
        string ContentPath { get; }

        /// <summary>
        /// The URI of the model's picture.
        /// </summary>
        string ImageUrl { get; }
    }
}

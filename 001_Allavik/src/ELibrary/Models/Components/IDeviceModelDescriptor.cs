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
    }
}

namespace Allavik.ELibrary.Models.Components
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A reader model a service supports (data contract shared by the client and the service).
    /// </summary>
    [DataContract]
    public class DeviceModelDescriptor : IDeviceModelDescriptor
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string VendorName { get; set; }

        [DataMember]
        public int VendorId { get; set; }

        [DataMember]
        public int ProductID { get; set; }

        [DataMember]
        public SupportedMediaTypes SupportedMediaTypes { get; set; }

        [DataMember]
        public string ContentPath { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }
    }
}

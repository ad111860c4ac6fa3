namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A loan as the service sends it (data contract shared by the client and the service).
    /// </summary>
    [DataContract]
    public class ContentRental : IContentRental
    {
        /// <summary>
        /// The loan number; DoReturnContents takes it back as an int.
        /// </summary>
        [DataMember]
        public int RentalId { get; set; }

        [DataMember]
        public DateTime? Rent { get; set; }

        [DataMember]
        public DateTime? Expiration { get; set; }

        /// <summary>
        /// Typed with the concrete class, because the serializer cannot create an interface.
        /// </summary>
        [DataMember]
        public ContentInfo Content { get; set; }

        object IContentRental.RentalId
        {
            get { return this.RentalId; }
        }

        IContent IContentRental.Content
        {
            get { return this.Content; }
        }
    }
}

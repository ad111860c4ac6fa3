namespace Allavik.ELibrary.Models.Service
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Base of the media a service sends (data contract shared by the client and the service).
    /// </summary>
    [DataContract]
    [KnownType(typeof(PdfBook))]
    [KnownType(typeof(EpubBook))]
    [KnownType(typeof(AudioMedia))]
    [KnownType(typeof(VideoMedia))]
    [KnownType(typeof(FlashMedia))]
    public abstract class Media : IMedia
    {
        [DataMember]
        public string MediaId { get; set; }

        [DataMember]
        public long? Version { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public string TypeExtension { get; set; }

        [DataMember]
        public string DrmProvider { get; set; }

        /// <summary>
        /// The Windows Media content id asked for when the medium needs a Windows Media licence.
        /// </summary>
        [DataMember]
        public string WindowsMediaId { get; set; }

        object IMedia.MediaId
        {
            get { return this.MediaId; }
        }

        object IMedia.Version
        {
            get { return this.Version; }
        }
    }
}

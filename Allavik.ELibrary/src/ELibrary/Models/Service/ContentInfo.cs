namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The content of a loan as the service sends it (data contract shared by the client and the
    /// service).
    /// </summary>
    [DataContract]
    public class ContentInfo : IContent
    {
        [DataMember]
        public ContentIdentifier ContentId { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string SubTitle { get; set; }

        [DataMember]
        public string Author { get; set; }

        [DataMember]
        public string Translator { get; set; }

        [DataMember]
        public string Publisher { get; set; }

        [DataMember]
        public DateTime? PublishDate { get; set; }

        /// <summary>
        /// The concrete media (PDF, ePub, audio, video and Flash classes derived from Media).
        /// </summary>
        [DataMember]
        public Media[] Media { get; set; }

        dynamic IContent.ContentId
        {
            get { return this.ContentId; }
        }

        IEnumerable<IMedia> IContent.Media
        {
            get { return this.Media ?? new Media[0]; }
        }
    }
}

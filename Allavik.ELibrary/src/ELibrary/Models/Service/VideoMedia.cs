namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A video medium.
    /// </summary>
    [DataContract]
    public class VideoMedia : Media, IVideo
    {
        [DataMember]
        public TimeSpan PlayTime { get; set; }
    }
}

namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// An audio medium.
    /// </summary>
    [DataContract]
    public class AudioMedia : Media, IAudio
    {
        [DataMember]
        public TimeSpan PlayTime { get; set; }
    }
}

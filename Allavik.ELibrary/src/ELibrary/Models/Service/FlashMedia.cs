namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A Flash medium.
    /// </summary>
    [DataContract]
    public class FlashMedia : Media, IFlash
    {
        [DataMember]
        public TimeSpan PlayTime { get; set; }
    }
}

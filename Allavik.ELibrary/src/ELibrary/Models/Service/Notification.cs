namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A notice as the service sends it (data contract shared by the client and the service).
    /// </summary>
    [DataContract]
    public class Notification : INotification
    {
        [DataMember]
        public int NotificationId { get; set; }

        [DataMember]
        public DateTime Created { get; set; }

        /// <summary>
        /// Set by the client too, once the service has marked the notice as read.
        /// </summary>
        [DataMember]
        public bool IsMessageRead { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public NotificationType Type { get; set; }
    }
}

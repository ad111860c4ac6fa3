using System;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A notice from the service to the signed-in user.
    /// </summary>
    public interface INotification
    {
        int NotificationId { get; }

        DateTime Created { get; }

        bool IsMessageRead { get; }

        /// <summary>
        /// The text of the notice, in HTML.
        /// </summary>
        string Message { get; }

        NotificationType Type { get; }
    }
}

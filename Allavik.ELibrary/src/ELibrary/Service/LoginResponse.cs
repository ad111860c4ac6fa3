namespace Allavik.ELibrary.Service {
    using System.Runtime.Serialization;
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// Answer of a token (ticket) login (data contract shared by the client and the service).
    /// </summary>
    [DataContract]
    public class LoginResponse {
        /// <summary>
        /// The id of the user the token belongs to.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// The loan to open at once after the login, or null.
        /// </summary>
        [DataMember]
        public ContentRental StartupRental { get; set; }

        /// <summary>
        /// The medium of <see cref="StartupRental"/> to open, or null.
        /// </summary>
        [DataMember]
        public string StartupMediaId { get; set; }
    }
}

using System.Xml.Serialization;

namespace Allavik.ELibrary.Models.Service {
    /// <summary>
    /// 티켓 정보 클래스
    /// </summary>
    [XmlType(TypeName = "TicketFile")]
    public class AuthenticationTokenSource {
        /// <summary>
        /// 서비스 ID
        /// </summary>
        [XmlElement(ElementName = "LIBRARYCODE", IsNullable = false)]
        public string ServiceId { get; set; }

        /// <summary>
        /// 티켓(인증 토큰) 값
        /// </summary>
        [XmlElement(ElementName = "TICKET", IsNullable = false)]
        public string AuthenticationToken { get; set; }
    }
}

using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Allavik.ELibrary.Models.Service {
    /// <summary>
    /// 서비스 정보
    /// </summary>
    [XmlType(TypeName="eLIFServerInfo")]
    public class ServiceDescriptor : INamed, IService {
        /// <summary>
        /// 서비스 ID
        /// </summary>
        [XmlElement(ElementName = "LIBRARY_CD")]
        public string ServiceId { get; set; }

        /// <summary>
        /// 서비스명
        /// </summary>
        [XmlElement(ElementName = "LIBRARYNAME")]
        public string ServiceName { get; set; }

        /// <summary>
        /// 서비스 URL
        /// </summary>
        [XmlElement(ElementName = "ELIBRARY_IF_URL")]
        public string ServiceUrl { get; set; }

        /// <summary>
        /// 패스워드 사용 여부에 대한 원본 값
        /// </summary>
        [XmlElement(ElementName = "PASSWORD_USE_YN")]
        public string AuthenticationRequiresPasswordSource { get; set; }

        /// <summary>
        /// 일회용 로그인 여부
        /// </summary>
        [XmlElement(ElementName = "ONCE_SERVICE_YN")]
        public string OnceServiceYN { get; set; }

        /// <summary>
        /// 디바이스 모델 정보 원본 X파일 URL
        /// </summary>
        [XmlElement(ElementName = "DEVICE_INFM_URL")]
        public string DeviceModelsSourceUrl { get; set; }

        #region EXPLICIT INTERFACE IMPLEMENTATION
        /// <summary>
        /// The explicit members show ServiceName as both the name and the display name.
        /// </summary>
        string INamed.Name {
            get { return ServiceName; }
        }

        string INamed.DisplayName {
            get { return ServiceName; }
        }

        string IService.Name {
            get { return ServiceName; }
        }

        /// <summary>
        /// A "once" library (ONCE_SERVICE_YN "Y") lends contents for a single session.
        /// </summary>
        bool IService.ProvidesInstanceContents {
            get { return string.Equals(OnceServiceYN, "Y", StringComparison.OrdinalIgnoreCase); }
        }
        #endregion

        /// <summary>
        /// 사용자 인증 시 패스워드 포함 여부
        /// </summary>
        [XmlIgnore]
        public bool AuthenticationRequiresPassword {
            // Only "Y" in any case gives true; null, empty, "N" or any other text give false.
            get { return !string.IsNullOrEmpty(AuthenticationRequiresPasswordSource) && string.Equals(AuthenticationRequiresPasswordSource, "Y", StringComparison.OrdinalIgnoreCase); }
        }
    }
}

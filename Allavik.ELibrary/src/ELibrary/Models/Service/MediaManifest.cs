namespace Allavik.ELibrary.Models.Service {
    /// <summary>
    /// 매체 목록 정보를 가지는 클래스
    /// </summary>
    public class MediaManifest {
        /// <summary>
        /// 매체 목록의 버전
        /// </summary>
        public long? MediaVersion { get; set; }
    }
}

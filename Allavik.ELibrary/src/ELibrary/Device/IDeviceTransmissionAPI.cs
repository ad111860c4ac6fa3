using System.IO;

namespace Allavik.ELibrary.Device
{
    /// <summary>
    /// 단말 전송 API : 전자책을 단말기의 DRM 으로 암호화하여 단말기에 기록합니다.
    /// </summary>
    public interface IDeviceTransmissionAPI
    {
        /// <summary>
        /// 콘텐츠를 암호화하여 단말기의 대상 파일로 기록합니다.
        /// </summary>
        /// <param name="content">복호화된 콘텐츠</param>
        /// <param name="targetFileName">단말기에 기록할 파일 경로</param>
        /// <param name="key">암호화 키</param>
        /// <param name="serialNumber">단말기 시리얼번호</param>
        /// <param name="rentDate">대여일 (yyyy-MM-dd 또는 빈 문자열)</param>
        /// <param name="expirationDate">반납일 (yyyy-MM-dd 또는 빈 문자열)</param>
        /// <param name="driveName">단말기 드라이브</param>
        /// <param name="title">제목</param>
        /// <param name="author">저자</param>
        /// <param name="publisher">출판사</param>
        /// <returns>성공하면 0</returns>
        int EncryptBuff(Stream content, string targetFileName, string key, string serialNumber, string rentDate, string expirationDate, string driveName, string title, string author, string publisher);
    }
}

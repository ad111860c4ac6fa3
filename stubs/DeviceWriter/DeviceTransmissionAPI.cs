// Stand-in for the reader maker's native writer library (IDeviceTransmissionAPI.EncryptBuff).
using System.IO;

namespace Allavik.ELibrary.Device
{
    /// <summary>
    /// 단말 전송 API 대체: 콘텐츠를 단말기의 대상 파일로 그대로 기록합니다.
    /// </summary>
    public class DeviceTransmissionAPI : IDeviceTransmissionAPI
    {
        /// <summary>
        /// 콘텐츠를 targetFileName 에 기록하고 0 을 돌려줍니다. 기록할 수 없으면 예외가 발생합니다.
        /// </summary>
        public int EncryptBuff(Stream content, string targetFileName, string key, string serialNumber, string rentDate, string expirationDate, string driveName, string title, string author, string publisher)
        {
            using (var target = new FileStream(targetFileName, FileMode.Create, FileAccess.Write))
            {
                content.CopyTo(target);
            }

            return 0;
        }
    }
}

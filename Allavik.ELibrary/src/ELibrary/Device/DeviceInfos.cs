namespace Allavik.ELibrary.Device
{
    /// <summary>
    /// 연결된 단말기의 정보
    /// </summary>
    public class DeviceInfos
    {
        /// <summary>
        /// 시리얼번호
        /// </summary>
        public string serialNumber;

        /// <summary>
        /// 드라이브 명칭 (예: "E:\")
        /// </summary>
        public string driveName;

        /// <summary>
        /// 단말명
        /// </summary>
        public string deviceName;
    }
}

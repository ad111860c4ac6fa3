namespace Allavik.ELibrary.Device
{
    /// <summary>
    /// 연결된 단말기의 정보를 조회하는 API
    /// </summary>
    public interface IDeviceApi
    {
        /// <summary>
        /// 연결된 단말기의 정보(드라이브, 시리얼번호, 단말명)를 가져옵니다.
        /// </summary>
        /// <returns>단말기가 연결되어 있지 않으면 null</returns>
        DeviceInfos GetConnectedDeviceInfo();
    }
}

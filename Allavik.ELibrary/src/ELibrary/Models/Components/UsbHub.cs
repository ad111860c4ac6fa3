namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// 포트에 연결된 USB 허브
    /// </summary>
    public class UsbHub : DeviceInfo
    {
        /// <summary>
        /// UsbHub 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="parent">상위 허브 정보</param>
        /// <param name="deviceDescriptor">장치 기술자</param>
        /// <param name="hubName">허브 경로</param>
        public UsbHub(DeviceInfo parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, string hubName)
            : base(parent, deviceDescriptor)
        {
            this.HubName = hubName;
        }

        /// <summary>
        /// 허브 경로
        /// </summary>
        public string HubName { get; private set; }
    }
}

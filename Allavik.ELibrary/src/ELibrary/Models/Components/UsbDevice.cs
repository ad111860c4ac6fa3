namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// 포트에 연결된 USB 장치 (연결되지 않은 포트 포함)
    /// </summary>
    public class UsbDevice : DeviceInfo
    {
        /// <summary>
        /// UsbDevice 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="parent">상위 허브 정보</param>
        /// <param name="deviceDescriptor">장치 기술자, 연결되지 않은 포트는 null</param>
        /// <param name="port">포트번호</param>
        /// <param name="devicePath">USB 장치 경로</param>
        public UsbDevice(DeviceInfo parent, UsbApi.USB_DEVICE_DESCRIPTOR? deviceDescriptor, int port, string devicePath = null)
            : base(parent, deviceDescriptor)
        {
            this.Port = port;
            this.DevicePath = devicePath;
        }

        /// <summary>
        /// 포트번호
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// USB 장치 경로
        /// </summary>
        public string DevicePath { get; private set; }
    }
}

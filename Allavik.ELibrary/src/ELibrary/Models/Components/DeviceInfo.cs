namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// USB 트리의 한 노드(허브 또는 장치)를 표현합니다.
    /// </summary>
    public abstract class DeviceInfo
    {
        /// <summary>
        /// DeviceInfo 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="parent">상위 허브 정보</param>
        /// <param name="deviceDescriptor">장치 기술자, 연결되지 않은 포트는 null</param>
        protected DeviceInfo(DeviceInfo parent, UsbApi.USB_DEVICE_DESCRIPTOR? deviceDescriptor)
        {
            this.Parent = parent;
            this.DeviceDescriptor = deviceDescriptor;
        }

        /// <summary>
        /// 상위 허브 정보
        /// </summary>
        public DeviceInfo Parent { get; private set; }

        /// <summary>
        /// 장치 기술자
        /// </summary>
        public UsbApi.USB_DEVICE_DESCRIPTOR? DeviceDescriptor { get; private set; }

        /// <summary>
        /// 허브 포트의 연결 정보
        /// </summary>
        public UsbApi.USB_NODE_CONNECTION_INFORMATION_EX NodeConnectionInfo { get; set; }
    }
}

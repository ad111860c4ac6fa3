namespace Allavik.ELibrary.Models.Components
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Linq;
    using Allavik.ELibrary.Device;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm.ApplicationServices;
    using Allavik.Windows.Interop;

    #endregion

    /// <summary>
    /// 연결된 단말기(USB 리더)를 관리합니다. 시작할 때와 주 창이 WM_DEVICECHANGE 를 전달할 때 단말기를 찾고,
    /// 단말기가 연결되거나 분리되면 "Device" 속성 변경을 알립니다.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        #region 필드

        private const int WM_DEVICECHANGE = 0x0219;
        private const int ReaderVendorId = 0x1912;
        private const int ReaderProductId = 0x30CD;

        private readonly object syncRoot = new object();
        private readonly IDeviceApi deviceApi = new VilivAPI();
        private IDevice device;

        #endregion

        #region 생성자

        /// <summary>
        /// DeviceManager 클래스의 새 인스턴스를 초기화하고 연결된 단말기를 찾습니다.
        /// </summary>
        public DeviceManager()
        {
            var windowMessage = ApplicationServiceManager.Get<IWindowMessage>();
            if (windowMessage != null)
            {
                windowMessage.Message += this.OnWindowMessage;
            }

            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceManager != null)
            {
                // The names, image and content folder come from the service's device models,
                // which are known only after sign-in.
                serviceManager.PropertyChanged += this.OnServiceManagerPropertyChanged;
            }

            this.device = this.FindDevice();
        }

        #endregion

        #region IDeviceManager Members

        /// <summary>
        /// 연결된 단말기, 없으면 null
        /// </summary>
        public IDevice Device
        {
            get { return this.device; }
        }

        /// <summary>
        /// 연결된 단말기가 받을 수 있는 미디어 형식
        /// </summary>
        public SupportedMediaTypes GetDeviceMediaTypes()
        {
            var current = this.device;
            if (current == null)
            {
                return SupportedMediaTypes.None;
            }

            var model = FindDeviceModel(current.VendorId, current.ProductID);
            return model != null ? model.SupportedMediaTypes : SupportedMediaTypes.PDF;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Methods

        private void OnWindowMessage(object sender, MessageEventArgs e)
        {
            if (e.Msg == WM_DEVICECHANGE)
            {
                this.Refresh();
            }
        }

        private void OnServiceManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SupportedDeviceModels" || e.PropertyName == "CurrentUser")
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// 단말기를 다시 찾고, 연결 상태나 단말기가 바뀌었으면 "Device" 속성 변경을 알립니다.
        /// </summary>
        private void Refresh()
        {
            lock (this.syncRoot)
            {
                var found = this.FindDevice();
                var current = this.device;

                if (found == null ? current == null : found.Equals(current))
                {
                    return;
                }

                this.device = found;
            }

            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Device"));
            }
        }

        /// <summary>
        /// 레지스트리에서 단말기를 찾아 Device 를 만듭니다.
        /// </summary>
        private Device FindDevice()
        {
            var info = this.deviceApi.GetConnectedDeviceInfo();
            if (info == null)
            {
                return null;
            }

            var model = FindDeviceModel(ReaderVendorId, ReaderProductId);

            return new Device
            {
                DriveName = info.driveName,
                SerialNumber = info.serialNumber,
                Name = info.deviceName,
                VendorId = ReaderVendorId,
                ProductID = ReaderProductId,
                VendorName = model != null ? model.VendorName : string.Empty,
                DisplayName = model != null ? model.Name : info.deviceName,
                // Device.Transfer combines the drive with the content folder, and the bookshelf
                // reads the image with ToString(), so neither may be null.
                DeviceContentPath = (model != null ? model.ContentPath : null) ?? string.Empty,
                DeviceImageSource = (model != null ? model.ImageUrl : null) ?? string.Empty,
                DeviceTramsmissionAPI = new DeviceTransmissionAPI(),
            };
        }

        /// <summary>
        /// 서비스가 지원하는 단말기 모델 중 벤더 ID 와 제품 ID 가 같은 모델을 찾습니다.
        /// </summary>
        private static IDeviceModelDescriptor FindDeviceModel(int vendorId, int productId)
        {
            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceManager == null)
            {
                return null;
            }

            var models = serviceManager.SupportedDeviceModels;
            if (models == null)
            {
                return null;
            }

            return models.FirstOrDefault(m => m.VendorId == vendorId && m.ProductID == productId);
        }

        #endregion
    }
}

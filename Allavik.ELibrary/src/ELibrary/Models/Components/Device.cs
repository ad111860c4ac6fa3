using System;

namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// Cls_DEVICE_INFO.cs
    /// 단말정보를 표현한다.
    /// IDevice의 구현체
    /// </summary>
    public class Device : IDevice
    {
        #region Members
        private string driveName;
        private string serialNumber;
        private Allavik.ELibrary.Device.IDeviceTransmissionAPI deviceTramsmissionAPI;
        private string vendorName;
        private int vendorID = 0;
        private int productID = 0;
        private string name;
        private string displayName;
        private string deviceContentPath;
        private object deviceImageSource = null;
        private string transferStatus;


        #endregion

        #region IDevice Members
        /// <summary>
        /// 드라이브 명칭 (예:D)
        /// </summary>
        public virtual string DriveName
        {
            get { return this.driveName; }
            set
            {
                if (this.driveName == value)
                    return;

                this.driveName = value;
            }
        }
        /// <summary>
        /// 시리얼번호 
        /// </summary>
        public virtual string SerialNumber
        {
            get { return this.serialNumber; }
            set
            {
                if (this.serialNumber == value)
                    return;

                this.serialNumber = value;
            }
        }
        /// <summary>
        /// 단말 전송 API
        /// </summary>
        public virtual Allavik.ELibrary.Device.IDeviceTransmissionAPI DeviceTramsmissionAPI
        {
            get { return this.deviceTramsmissionAPI; }
            set
            {
                if (object.ReferenceEquals(this.deviceTramsmissionAPI, value))
                    return;

                this.deviceTramsmissionAPI = value;
            }
        }
        /// <summary>
        /// 벤더명 
        /// </summary>
        public string VendorName
        {
            get { return this.vendorName; }
            set
            {
                if (this.vendorName == value)
                    return;

                this.vendorName = value;
            }
        }
        /// <summary>
        /// 벤더 ID
        /// </summary>
        public int VendorId
        {
            get { return this.vendorID; }
            set { this.vendorID = value; }
        }
        /// <summary>
        /// 제품 ID
        /// </summary>
        public int ProductID
        {
            get { return this.productID; }
            set { this.productID = value; }
        }
        /// <summary>
        /// 단말 표기명 
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name == value)
                    return;

                this.name = value;
            }
        }
        /// <summary>
        /// 단말 표기명 
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName == value)
                    return;

                this.displayName = value;
            }
        }
        /// <summary>
        /// 전자책 저장 경로 
        /// </summary>
        public string DeviceContentPath
        {
            get
            {
                return this.deviceContentPath;
            }

            set
            {
                if (this.deviceContentPath == value)
                    return;

                this.deviceContentPath = value;
            }
        }

        /// <summary>
        ///  DISK 용량체크 
        /// </summary>
        public long FreeDiskSize
        {
            get
            {
                System.IO.DriveInfo di = new System.IO.DriveInfo(this.driveName);
                // Whole mebibytes, truncated. For example, 5,368,709,120 bytes of free space gives
                // 5120, and 1,048,575 bytes gives 0. Each read queries the drive, and a non-drive
                // name throws.
                return di.AvailableFreeSpace / 1024 / 1024;
            }
        }

        /// <summary>
        /// 단말의 전체 DISK 용량
        /// </summary>
        public long FullDiskSize
        {
            get
            {
                System.IO.DriveInfo di = new System.IO.DriveInfo(driveName);
                // Same truncation as FreeDiskSize, applied to total capacity.
                return di.TotalSize / 1024 / 1024;
            }
        }

        /// <summary>
        /// 단말의 이미지
        /// </summary>
        public object DeviceImageSource
        {
            get { return this.deviceImageSource; }
            set
            {
                if (this.deviceImageSource == value)
                    return;

                this.deviceImageSource = value;
            }
        }
        /// <summary>
        /// 단말 전송 상태 
        /// </summary>
        public string TransferStatus
        {
            get
            {
                return transferStatus;
            }
            set
            {
                if (transferStatus == value)
                    return;

                transferStatus = value;
            }
        }

        /// <summary>
        /// 단말로 전자책 전송
        /// 전자책 저장 경로 GetFileName
        /// </summary>
        /// <param name="rental"></param>
        /// <param name="media">전자책</param>
        /// <param name="progress">다운로드 진행율</param>
        /// <returns></returns>
        public System.Threading.Tasks.Task Transfer(ELibrary.Models.Service.IContentRental rental, ELibrary.Models.Service.IMedia media, Allavik.Pattern.Mvvm.IProgressMonitor progress)
        {
            string targetFileName = null;
            try
            {
                var server = Allavik.Pattern.Mvvm.ApplicationServices.ApplicationServiceManager.Get<Allavik.ELibrary.Models.Service.IServiceManager>();
                // Without a service or a signed-in user there is no identity to open protected
                // content with, so nothing is reported to progress.
                if (server == null || server.CurrentUser == null)
                {
                    return System.Threading.Tasks.Task.CompletedTask;
                }

                var user = server.CurrentUser;
                var content = rental.Content;
                var contentId = ((ELibrary.Models.Service.ContentIdentifier)content.ContentId); // cast
                var source = server.DownloadMediaIfNeed(content, media, progress);

                progress.Report(ELibrary.DownloadProgress.Processing("Reading Content"));
                // Cancellation is checked only at these steps, not during the download call above.
                if (progress.CancellationToken.IsCancellationRequested)
                {
                    progress.Report(ELibrary.DownloadProgress.Cancelled(0, 0));
                    return System.Threading.Tasks.Task.CompletedTask;
                }



                // Opened for the Print usage. The using block disposes the access object on every
                // exit path, including the early returns.
                using (Allavik.ELibrary.DigitalRights.Fasoo.IContentAccess access = Allavik.ELibrary.DigitalRights.Fasoo.FasooDigitalRightsManager.GetContentAccess(
                 serviceId: user.ServiceId,
                 userId: user.Name,
                 barcode: contentId.Barcode,
                 subBarcode: contentId.SubBarcode,
                 orderId: rental.RentalId.ToString(),
                 path: source,
                 usage: ELibrary.DigitalRights.Fasoo.ContentUsage.Print,
                 progress: progress))
                {
                    progress.Report(ELibrary.DownloadProgress.Processing("Uploading Device"));
                    if (progress.CancellationToken.IsCancellationRequested)
                    {
                        access.Detach();
                        progress.Report(ELibrary.DownloadProgress.Cancelled(0, 0));
                        return System.Threading.Tasks.Task.CompletedTask;
                    }

                    // Target is drive, content folder, then "Title.extension". Characters a file
                    // name cannot hold, path separators among them, become '_', so the file stays
                    // in the content folder.
                    targetFileName = System.IO.Path.Combine(System.IO.Path.Combine(this.driveName, this.DeviceContentPath),
                        string.Join("_", (content.Title + "." + media.TypeExtension).Split(System.IO.Path.GetInvalidFileNameChars())));

                    // Removes an earlier copy before writing.
                    if (System.IO.File.Exists(targetFileName))
                    {
                        System.IO.File.Delete(targetFileName);
                    }

                    string strRent = "";
                    string strExpiration = "";

                    if (rental.Rent == null)
                    {
                        strRent = "";
                    }
                    else
                    {
                        // Dates are sent as yyyy-MM-dd. A missing date is sent as an empty string.
                        strRent = rental.Rent.Value.ToString("yyyy-MM-dd");
                    }

                    if (rental.Expiration == null)
                    {
                        strExpiration = "";
                    }
                    else
                    {
                        strExpiration = rental.Expiration.Value.ToString("yyyy-MM-dd");
                    }

                    // The detached bytes are wrapped in memory and handed to the device API
                    // together with the serial number and rental dates.
                    System.IO.Stream targetContent = new System.IO.MemoryStream(access.Detach());
                    int res = deviceTramsmissionAPI.EncryptBuff(targetContent,targetFileName,"00000000000000000000000000000000", serialNumber,
                        strRent, strExpiration, driveName,content.Title,content.Author,content.Publisher);

                    // Any nonzero code from the device API is reported as a failed upload.
                    if (res != 0)
                    {
                        progress.Report(ELibrary.DownloadProgress.Failed("단말기에 Upload 할 수 없습니다."));
                        return System.Threading.Tasks.Task.CompletedTask;
                    }

                    progress.Report(ELibrary.DownloadProgress.Processing("Uploading Device"));

                    progress.Report(ELibrary.DownloadProgress.Completed(100));
                }
            }
            catch (System.IO.IOException ex)
            {
                // A missing content folder after an I/O error is taken to mean the device was
                // removed, which is reported differently from other I/O failures.
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(driveName, this.DeviceContentPath)))
                {
                    progress.Report(ELibrary.DownloadProgress.DeviceNotFound());
                }
                else
                {
                    progress.Report(ELibrary.DownloadProgress.Failed(ex.Message));
                }

                return System.Threading.Tasks.Task.CompletedTask;
            }
            catch (Exception ex)
            {
                progress.Report(ELibrary.DownloadProgress.Failed(ex.Message));
                return System.Threading.Tasks.Task.CompletedTask;
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// 단말에 이동할 수 있는지를 확인
        /// </summary>
        /// <param name="content">콘텐츠</param>
        /// <param name="media">전자책</param>
        /// <returns>단말에 이동할 수 있으면 True</returns>
        public bool CanTransfer(Allavik.ELibrary.Models.Service.IContent content, Allavik.ELibrary.Models.Service.IMedia media)
        {
            // Only PDF books can be sent to the device. Any other media type is refused before the
            // size checks.
            if (!(media is Allavik.ELibrary.Models.Service.IPdfBook))
            {
                return false;
            }

            // 1. 용량확인 , 전자책 용량이 50M 초과 ,
            double mediaSizeMByte = (media.Size / 1024d) / 1024.0d;
            // A size of exactly 50 MB (52,428,800 bytes) still passes; anything larger is refused.
            if (mediaSizeMByte > 50.0f)
                return false;

            // 2. 단말용량이 전자책 이상일 것
            if (mediaSizeMByte > this.FreeDiskSize)
                return false;

            return true;
        }
        #endregion

        #region IEquatable
        public bool Equals(IDevice other)
        {
            if (!(other is Device))
            {
                return false;
            }

            var device = (Device)other; // cast

            // Devices are equal on vendor/product IDs, vendor name and name. Drive and serial
            // number are ignored, and any non-Device is unequal.
            return this.VendorId == device.VendorId
                && this.ProductID == device.ProductID
                && this.VendorName == device.VendorName
                && this.Name == device.Name;
        }
        #endregion
    }
}

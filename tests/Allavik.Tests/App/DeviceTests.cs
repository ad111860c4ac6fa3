using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Allavik.ELibrary.Device;
using Allavik.ELibrary.Models.Components;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using Microsoft.Win32;
using Xunit;

namespace Allavik.Tests
{
    /// <summary>
    /// The USB reader: detection in the registry (Mono keeps HKLM in the folder MONO_REGISTRY_PATH names)
    /// and the device's transfer rules on a temporary folder standing for the reader's drive.
    /// </summary>
    [Collection("ApplicationServiceManager")]
    public class DeviceTests : IDisposable
    {
        private const string Serial = "0123456789AB";
        private const string DiskInstance = @"USBSTOR\Disk&Ven_YUKYUNG&Prod_VILIV&Rev_1.00\" + Serial + "&0";

        private readonly string drive;

        /// <summary>
        /// This is set once per test process, before any test opens Registry. Each run gets a fresh
        /// empty folder, so no keys from an earlier run are present.
        /// </summary>
        static DeviceTests()
        {
            var registry = Path.Combine(Path.GetTempPath(), "allavik-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        public DeviceTests()
        {
            this.drive = Path.Combine(Path.GetTempPath(), "allavik-reader-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.drive, "Books"));
        }

        public void Dispose()
        {
            Directory.Delete(this.drive, true);
        }

        #region VilivAPI

        private static void WriteReader(string parentIdPrefix, string mountedText)
        {
            // Every test starts from only the keys it writes. Passing false means a missing SYSTEM
            // key is not an error.
            Registry.LocalMachine.DeleteSubKeyTree("SYSTEM", false);

            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\USBSTOR\Enum"))
            {
                // Entry 0 is another USB disk, so the reader is not the first device listed.
                key.SetValue("Count", 2, RegistryValueKind.DWord);
                key.SetValue("0", @"USB\VID_0781&PID_5567\4C530001");
                key.SetValue("1", @"USB\VID_1912&PID_30CD\" + Serial);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\Disk\Enum"))
            {
                key.SetValue("0", @"USBSTOR\Disk&Ven_SanDisk&Prod_Cruzer&Rev_1.00\4C530001&0");
                key.SetValue("1", DiskInstance);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\" + DiskInstance))
            {
                key.SetValue("FriendlyName", "YUKYUNG VILIV S5 USB Device");
                if (parentIdPrefix != null)
                {
                    key.SetValue("ParentIdPrefix", parentIdPrefix);
                }
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\MountedDevices"))
            {
                // Values are binary UTF-16LE device paths, as Windows writes them.
                key.SetValue(@"\DosDevices\C:", Encoding.Unicode.GetBytes(@"\??\IDE#DiskST500#5&1f2e3d4c&0&0.0.0"), RegistryValueKind.Binary);
                // The F: path decides the outcome: it holds either the ParentIdPrefix or the
                // reader's serial, or neither.
                key.SetValue(@"\DosDevices\F:", Encoding.Unicode.GetBytes(mountedText), RegistryValueKind.Binary);
            }
        }

        [Fact]
        public void VilivApiFindsTheReaderItsDriveAndName()
        {
            WriteReader("7&2a3b4c5d&0", @"\??\STORAGE#RemovableMedia#7&2a3b4c5d&0&RM#{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}");

            DeviceInfos info = new VilivAPI().GetConnectedDeviceInfo();

            Assert.NotNull(info);
            Assert.Equal(Serial, info.serialNumber);
            Assert.Equal(@"F:\", info.driveName);
            // FriendlyName is "YUKYUNG VILIV S5 USB Device", and only its middle part is expected
            // as the name.
            Assert.Equal("VILIV S5", info.deviceName);
        }

        [Fact]
        public void VilivApiWithoutParentIdPrefixLooksForTheSerial()
        {
            // With no ParentIdPrefix, the mounted path holds the disk instance with '#' in place
            // of '\', including the serial.
            WriteReader(null, @"\??\USBSTOR#Disk&Ven_YUKYUNG&Prod_VILIV&Rev_1.00#" + Serial + "&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}");

            DeviceInfos info = VilivAPI.GetDeviceInfo();

            Assert.NotNull(info);
            Assert.Equal(@"F:\", info.driveName);
        }

        [Fact]
        public void VilivApiReportsNoReaderWhoseVolumeIsNotMounted()
        {
            // The mounted path carries prefix 7&99999999&0, not the reader's 7&2a3b4c5d&0, so no
            // drive letter belongs to the reader.
            WriteReader("7&2a3b4c5d&0", @"\??\STORAGE#RemovableMedia#7&99999999&0&RM#{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}");

            Assert.Null(VilivAPI.GetDeviceInfo());
        }

        #endregion

        #region Device

        private Device CreateDevice(IDeviceTransmissionAPI writer)
        {
            return new Device
            {
                DriveName = this.drive,
                SerialNumber = Serial,
                Name = "VILIV S5",
                DeviceContentPath = "Books",
                DeviceTramsmissionAPI = writer,
            };
        }

        [Fact]
        public void CanTransferTakesPdfBooksUpTo50MB()
        {
            var device = this.CreateDevice(null);
            var content = new ContentInfo { Title = "Book" };

            // The limit is inclusive: 50 × 1024 × 1024 = 52,428,800 bytes passes and 52,428,801
            // fails. EPUB is refused even at 1 KB.
            Assert.True(device.CanTransfer(content, new PdfBook { Size = 50L * 1024 * 1024 }));
            Assert.False(device.CanTransfer(content, new PdfBook { Size = 50L * 1024 * 1024 + 1 }));
            Assert.False(device.CanTransfer(content, new EpubBook { Size = 1024 }));
        }

        [Fact]
        public async System.Threading.Tasks.Task TransferWithoutAServiceWritesAndReportsNothing()
        {
            // A class implementing IServiceManager names WPF types and cannot load under Mono, so only the
            // path without a service runs here.
            var media = new PdfBook { MediaId = "M1", Size = 5, TypeExtension = "pdf" };
            var rental = new ContentRental { RentalId = 7, Content = new ContentInfo { Title = "Book", Media = new Media[] { media } } };
            var writer = new RecordingWriter();
            var progress = new RecordingProgress();

            await this.CreateDevice(writer).Transfer(rental, media, progress);

            // The writer was never called, so nothing was encrypted or written to the drive.
            Assert.Null(writer.TargetFileName);
            Assert.Empty(progress.Reports);
            Assert.Empty(Directory.GetFiles(Path.Combine(this.drive, "Books")));
        }

        #endregion

        #region Fakes

        private class RecordingWriter : IDeviceTransmissionAPI
        {
            public string TargetFileName;

            public int EncryptBuff(Stream content, string targetFileName, string key, string serialNumber, string rentDate, string expirationDate, string driveName, string title, string author, string publisher)
            {
                this.TargetFileName = targetFileName;
                return 0;
            }
        }

        private class RecordingProgress : IProgressMonitor
        {
            public readonly List<object> Reports = new List<object>();

            public object Header { get; set; }

            public CancellationToken CancellationToken
            {
                // The transfer never sees a cancellation request.
                get { return CancellationToken.None; }
            }

            public void Report(object value)
            {
                this.Reports.Add(value);
            }
        }

        #endregion
    }
}

/*
 * Finds one specific USB storage device by reading the local machine registry, and reports its
 * serial number, a cleaned display name and its drive letter. The steps are chained: a USBSTOR
 * enum entry gives the serial number. A Disk enum entry containing that serial leads to the
 * device's Enum key, which holds FriendlyName and ParentIdPrefix. A MountedDevices value
 * containing that prefix then gives the drive. GetConnectedDeviceInfo serves the IDeviceApi
 * instance path by calling the static lookup.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Win32;

namespace Allavik.ELibrary.Device
{
    /// <summary>
    /// 레지스트리에 기록된 비브디바이스를 이용한 상품서비스
    /// </summary>
    public class VilivAPI : IDeviceApi
    {
        #region 디바이스정보 조회 메서드

        /// <summary>
        /// 토큰(드라이버, 시리얼번호)조회
        /// </summary>
        public static DeviceInfos GetDeviceInfo()
        {
            DeviceInfos deviceInfo = new DeviceInfos();

            RegistryKey valKey = Registry.LocalMachine;
            RegistryKey serialKey = valKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\USBSTOR\Enum");

            if (serialKey != null)
            {
                foreach (string strSerialName in serialKey.GetValueNames())
                {
                    string strSerialValue = serialKey.GetValue(strSerialName).ToString().ToUpper();

                    // Values are upper-cased before this test, so case in the registry does not
                    // matter; the break keeps only the first matching entry.
                    if (strSerialValue.Contains(@"VID_1912&PID_30CD"))
                    {
                        // The serial is the text after the last backslash, so
                        // "USB\VID_1912&PID_30CD\ABC123" gives "ABC123"; with no backslash, idx
                        // becomes 0 and the whole value is taken.
                        int idx = strSerialValue.LastIndexOf(@"\") + 1;
                        deviceInfo.serialNumber = strSerialValue.Substring(idx, strSerialValue.Length - idx);

                        break;
                    }
                }
                serialKey.Close();
            }

            RegistryKey diskKey = valKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Disk\Enum");
            string strParentIdPrefix = string.Empty;

            // With no serial found this step is skipped, which leaves driveName and deviceName
            // empty, so the method returns null.
            if (diskKey != null && !string.IsNullOrEmpty(deviceInfo.serialNumber))
            {
                foreach (string strDiskName in diskKey.GetValueNames())
                {
                    string strDiskValue = diskKey.GetValue(strDiskName).ToString().ToUpper();

                    if (strDiskValue.Contains(deviceInfo.serialNumber))
                    {
                        RegistryKey deviceKey = valKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + strDiskValue);
                        if (deviceKey == null)
                        {
                            break;
                        }

                        object objValue = deviceKey.GetValue("ParentIdPrefix");

                        // The fixed prefix and the " USB Device" suffix are cut out of
                        // FriendlyName to leave the short name.
                        deviceInfo.deviceName = deviceKey.GetValue("FriendlyName").ToString().Replace("YUKYUNG ", "").Replace(" USB Device", "");

                        if (objValue != null)
                        {
                            strParentIdPrefix = objValue.ToString();
                        }
                        else
                        {
                            // Without a ParentIdPrefix value, MountedDevices is searched for the
                            // serial number instead.
                            strParentIdPrefix = deviceInfo.serialNumber;
                        }
                        deviceKey.Close();

                        RegistryKey regKey = valKey.OpenSubKey(@"SYSTEM\MountedDevices");
                        if (regKey == null)
                        {
                            break;
                        }

                        foreach (string strName in regKey.GetValueNames())
                        {
                            if (strName.StartsWith(@"\DosDevices"))
                            {
                                byte[] bytValue = (byte[])regKey.GetValue(strName);
                                // MountedDevices holds binary data, so it is decoded with the
                                // default code page and its NUL characters are removed before the
                                // text search.
                                string strValue = System.Text.Encoding.Default.GetString(bytValue).Replace("\0", "");

                                if (strValue.Contains(strParentIdPrefix))
                                {
                                    int idx2 = strName.LastIndexOf("\\") + 1;
                                    // A name such as "\DosDevices\E:" yields "E:\".
                                    deviceInfo.driveName = strName.Substring(idx2, strName.Length - idx2) + @"\";

                                    break;
                                }
                            }
                        }
                        regKey.Close();

                        // Only the first matching disk entry is examined, whether or not a drive
                        // was found.
                        break;
                    }
                }
            }

            if (diskKey != null)
            {
                diskKey.Close();
            }

            // A partial result is never returned; all three values must be present.
            if (string.IsNullOrEmpty(deviceInfo.serialNumber) || string.IsNullOrEmpty(deviceInfo.driveName) || string.IsNullOrEmpty(deviceInfo.deviceName))
            {
                return null;
            }

            return deviceInfo;
        }

        /// <summary>
        /// 토큰(드라이버, 시리얼번호)조회
        /// </summary>
        public DeviceInfos GetConnectedDeviceInfo()
        {
            return GetDeviceInfo();
        }

        #endregion
    }
}

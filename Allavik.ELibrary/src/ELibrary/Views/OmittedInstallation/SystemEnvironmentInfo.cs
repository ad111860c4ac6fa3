using System.Runtime.InteropServices;
using System;
using Allavik.Windows.Interop;

// DLL 을 직접 호출함으로 인해 NetCoding Rule 에 벗어 나는 곳은 최대한 뺏음.
namespace Allavik.ELibrary.Views.OmittedInstallation
{
    /// <summary>
    /// 시스템 정보 제공 Class 
    /// driving dll 사용으로 인한 Coding rule 지양으로 ENVInfo 라는 별개의 Class 로 독립함
    /// </summary>
    public class SystemEnvironmentInfo
    {
        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);
        
        /// <summary>
        /// OSVersion
        /// </summary>
        /// <returns>OSVersion 값이 int 로 들어 옴</returns>
        public static OSVersion GetOSVersion()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            SYSTEM_INFO sysInfo = new SYSTEM_INFO();

            // SYSTEM_INFO is passed by ref and filled in place, so it must be created before the
            // call.
            GetNativeSystemInfo(ref sysInfo);

            // Packs the OS version and native processor architecture into one integer for the
            // OSVersion cast: Major*100 + Minor*10 + wProcessorArchitecture. For example, version
            // 6.1 with architecture 9 gives 600 + 10 + 9 = 619. The architecture comes from
            // GetNativeSystemInfo, so a 32-bit process on a 64-bit OS still reports the OS's own
            // architecture.
            int osVer = (osInfo.Version.Major * 100) + (osInfo.Version.Minor * 10) + sysInfo.wProcessorArchitecture;

            // The cast never fails. A combination with no matching OSVersion member yields an
            // unnamed enum value, which InitRequiredInstallDictionary's switch falls through to
            // false.
            return (OSVersion)osVer;
        }
    }


}

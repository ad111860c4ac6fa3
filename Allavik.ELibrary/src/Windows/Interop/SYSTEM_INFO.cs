/*
 * Mirrors the Win32 SYSTEM_INFO structure field by field in sequential layout, so a native call
 * can fill it directly; reordering or resizing any field would shift every field after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Allavik.Windows.Interop
{
    /// <summary>
    /// Win32 SYSTEM_INFO structure filled by GetNativeSystemInfo (kernel32).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        /// <summary>
        /// Processor architecture: 0 = x86, 9 = x64.
        /// </summary>
        public ushort wProcessorArchitecture;
        public ushort wReserved;
        public uint dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        /// <summary>
        /// UIntPtr and IntPtr follow the process's pointer width, so these fields match the native
        /// size in both 32-bit and 64-bit processes.
        /// </summary>
        public UIntPtr dwActiveProcessorMask;
        public uint dwNumberOfProcessors;
        public uint dwProcessorType;
        public uint dwAllocationGranularity;
        public ushort wProcessorLevel;
        public ushort wProcessorRevision;
    }
}

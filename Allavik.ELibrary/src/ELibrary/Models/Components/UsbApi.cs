using System;
using System.Runtime.InteropServices;

namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// USB 허브 조회에 쓰이는 Win32 API 와 구조체
    /// </summary>
    public static class UsbApi
    {
        #region Enums

        [Flags]
        public enum EFileAccess : uint
        {
            GenericWrite = 0x40000000
        }

        [Flags]
        public enum EFileShare : uint
        {
            Write = 0x00000002
        }

        public enum ECreationDisposition : uint
        {
            OpenExisting = 3
        }

        public enum EIoControlCode : uint
        {
            USB_GET_NODE_CONNECTION_NAME = 0x220414,
            USB_GET_NODE_CONNECTION_INFORMATION_EX = 0x220448
        }

        public enum USB_CONNECTION_STATUS
        {
            NoDeviceConnected = 0,
            DeviceConnected = 1
        }

        public enum UsbDeviceClass : byte
        {
            HubDevice = 0x09
        }

        #endregion

        #region Structures

        /// <summary>
        /// USB 장치 기술자 (usbspec.h)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_DEVICE_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public ushort bcdUSB;
            public UsbDeviceClass bDeviceClass;
            public byte bDeviceSubClass;
            public byte bDeviceProtocol;
            public byte bMaxPacketSize0;
            public ushort idVendor;
            public ushort idProduct;
            public ushort bcdDevice;
            public byte iManufacturer;
            public byte iProduct;
            public byte iSerialNumber;
            public byte bNumConfigurations;
        }

        /// <summary>
        /// 허브 포트의 연결 정보 (usbioctl.h, 파이프 목록 제외)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_NODE_CONNECTION_INFORMATION_EX
        {
            public int ConnectionIndex;
            public USB_DEVICE_DESCRIPTOR DeviceDescriptor;
            public byte CurrentConfigurationValue;
            public byte Speed;
            public byte DeviceIsHub;
            public short DeviceAddress;
            public int NumberOfOpenPipes;
            public USB_CONNECTION_STATUS ConnectionStatus;
        }

        /// <summary>
        /// 허브 포트에 연결된 외부 허브의 이름 (usbioctl.h)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USB_NODE_CONNECTION_NAME
        {
            public int ConnectionIndex;
            public int ActualLength;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
            public string NodeName;
        }

        #endregion

        #region Methods

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string lpFileName,
                                               EFileAccess dwDesiredAccess,
                                               EFileShare dwShareMode,
                                               IntPtr lpSecurityAttributes,
                                               ECreationDisposition dwCreationDisposition,
                                               int dwFlagsAndAttributes,
                                               IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeviceIoControl(IntPtr hDevice,
                                                  EIoControlCode dwIoControlCode,
                                                  IntPtr lpInBuffer,
                                                  int nInBufferSize,
                                                  IntPtr lpOutBuffer,
                                                  int nOutBufferSize,
                                                  out int lpBytesReturned,
                                                  IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion
    }
}

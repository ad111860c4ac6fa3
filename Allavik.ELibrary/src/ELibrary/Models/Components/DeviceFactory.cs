/*
 * Asks a USB hub, through Win32 device I/O control calls, what is attached to one of its ports and
 * wraps the answer in a DeviceInfo. The hub at devicePath is opened, and its connection
 * information for the port is read first. A connected hub then gets a second query for its name
 * and becomes a UsbHub. Any other connected device becomes a UsbDevice with its descriptor, and a
 * port with no connected device becomes a UsbDevice without one. Null is returned when the hub
 * cannot be opened or when the hub-name query fails.
 */
using System;
using System.Runtime.InteropServices;

namespace Allavik.ELibrary.Models.Components
{
    public static class DeviceFactory
    {
        /// <summary>
        /// 포트에 연결된 USB 장치의 정보를 가져옵니다.
        /// </summary>
        /// <param name="parent">상위 허브 정보</param>
        /// <param name="port">포트번호</param>
        /// <param name="devicePath">USB 장치 경로</param>
        /// <returns>허브 또는 장치 정보</returns>
        public static DeviceInfo BuildDevice(DeviceInfo parent, int port, string devicePath)
        {
            var deviceHandle = IntPtr.Zero;
            DeviceInfo deviceInfo = null;

            var nBytes = -1;
            var nBytesReturned = -1;
            var deviceConnected = false;

            // 허브에 연결된 USB 장치 핸들을 생성합니다.
            deviceHandle = UsbApi.CreateFile(devicePath,
                                             UsbApi.EFileAccess.GenericWrite,
                                             UsbApi.EFileShare.Write,
                                             IntPtr.Zero,
                                             UsbApi.ECreationDisposition.OpenExisting,
                                             0,
                                             IntPtr.Zero);

            // CreateFile returns INVALID_HANDLE_VALUE, which is -1, on failure. In that case
            // nothing is queried, nothing needs freeing, and the method returns null.
            if (deviceHandle.ToInt32() != -1)
            {
                // USB 장치의 연결상태를 검색합니다.
                nBytes = Marshal.SizeOf(new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX());
                var lpOutBuffer = Marshal.AllocHGlobal(nBytes);
                var conInfo = new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX();
                // The port number travels in the input buffer, and the same buffer receives the
                // reply, so it serves as both input and output of the call.
                conInfo.ConnectionIndex = port;
                Marshal.StructureToPtr(conInfo, lpOutBuffer, true);

                if (UsbApi.DeviceIoControl(deviceHandle,
                                            UsbApi.EIoControlCode.USB_GET_NODE_CONNECTION_INFORMATION_EX,
                                            lpOutBuffer,
                                            nBytes,
                                            lpOutBuffer,
                                            nBytes,
                                            out nBytesReturned,
                                            IntPtr.Zero))
                {
                    conInfo = (UsbApi.USB_NODE_CONNECTION_INFORMATION_EX)Marshal.PtrToStructure(lpOutBuffer, typeof(UsbApi.USB_NODE_CONNECTION_INFORMATION_EX));
                    deviceConnected = (conInfo.ConnectionStatus == UsbApi.USB_CONNECTION_STATUS.DeviceConnected); // 장치가 연결되었는지의 여부
                }

                // If the connection query failed, deviceConnected stays false, and the port falls
                // through to the empty UsbDevice branch below.
                if (deviceConnected)
                {
                    // device information
                    if (conInfo.DeviceDescriptor.bDeviceClass == UsbApi.UsbDeviceClass.HubDevice)
                        // if the connected device is a Hub
                    {
                        // The old buffer is freed and a new one is sized for the name structure,
                        // because the hub-name request uses a different layout from the connection
                        // information.
                        nBytes = Marshal.SizeOf(new UsbApi.USB_NODE_CONNECTION_NAME());
                        Marshal.FreeHGlobal(lpOutBuffer);
                        lpOutBuffer = Marshal.AllocHGlobal(nBytes);

                        nBytesReturned = -1;
                        var conName = new UsbApi.USB_NODE_CONNECTION_NAME();

                        // format the necessary USB structure
                        Marshal.StructureToPtr(conInfo, lpOutBuffer, true);

                        // then get the name of the external hub 
                        if (UsbApi.DeviceIoControl(deviceHandle, UsbApi.EIoControlCode.USB_GET_NODE_CONNECTION_NAME,
                                                    lpOutBuffer, nBytes, lpOutBuffer, nBytes, out nBytesReturned,
                                                    IntPtr.Zero))
                        {
                            conName =
                                (UsbApi.USB_NODE_CONNECTION_NAME) Marshal.PtrToStructure(lpOutBuffer,
                                                                                  typeof(UsbApi.USB_NODE_CONNECTION_NAME));

                            // new UsbHub class to store hub information
                            var hubName = "\\\\?\\" + conName.NodeName;

                            // This is reached only when the name query succeeds. Otherwise
                            // deviceInfo stays null even though a hub is attached.
                            deviceInfo = new UsbHub(parent, conInfo.DeviceDescriptor, hubName);
                            deviceInfo.NodeConnectionInfo = conInfo;
                        }
                    }
                    else // if the connected device is not a Hub
                    {
                        deviceInfo = new UsbDevice(parent, conInfo.DeviceDescriptor, port, devicePath);
                        deviceInfo.NodeConnectionInfo = conInfo;
                    }
                }
                else
                {
                    // A port whose status is not DeviceConnected still yields a UsbDevice with a
                    // null descriptor. It keeps the connection information that was read, or the
                    // request with only the port number set if the query failed.
                    deviceInfo = new UsbDevice(parent, null, port);
                    deviceInfo.NodeConnectionInfo = conInfo;
                }

                // These releases run on both the connected and the unconnected paths, after the
                // last use of the buffer and the handle.
                Marshal.FreeHGlobal(lpOutBuffer);
                UsbApi.CloseHandle(deviceHandle);
            }

            return deviceInfo;
        }        
    }
}

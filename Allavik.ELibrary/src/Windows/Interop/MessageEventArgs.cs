using System;

namespace Allavik.Windows.Interop
{
    /// <summary>
    /// A window message received by a window (the arguments of a window procedure).
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            this.Hwnd = hwnd;
            this.Msg = msg;
            this.WParam = wParam;
            this.LParam = lParam;
        }

        /// <summary>
        /// The window that received the message.
        /// </summary>
        public IntPtr Hwnd { get; private set; }

        /// <summary>
        /// The message id, e.g. WM_DEVICECHANGE (0x219).
        /// </summary>
        public int Msg { get; private set; }

        public IntPtr WParam { get; private set; }

        public IntPtr LParam { get; private set; }
    }
}

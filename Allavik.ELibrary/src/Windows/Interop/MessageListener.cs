using System;
using System.Windows;
using System.Windows.Interop;

namespace Allavik.Windows.Interop
{
    /// <summary>
    /// Raises <see cref="Message"/> for every window message that a shown window receives.
    /// </summary>
    public class MessageListener
    {
        private readonly HwndSourceHook hook;
        private HwndSource source;

        /// <param name="window">A shown window (one that has a handle).</param>
        public MessageListener(Window window)
        {
            if (window == null) { throw Error.ArgumentNull("window"); }

            this.source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);

            if (this.source == null) { throw Error.InvalidOperation(); }

            // The source holds its hooks weakly: the field keeps the hook, and the window's handler
            // keeps this listener, alive for as long as the window is open.
            this.hook = this.WndProc;
            this.source.AddHook(this.hook);
            window.Closed += this.OnWindowClosed;
        }

        public event EventHandler<MessageEventArgs> Message;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var handler = this.Message;

            if (handler != null)
            {
                handler(this, new MessageEventArgs(hwnd, msg, wParam, lParam));
            }

            return IntPtr.Zero;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= this.OnWindowClosed;

            if (this.source != null)
            {
                this.source.RemoveHook(this.hook);
                this.source = null;
            }
        }
    }
}

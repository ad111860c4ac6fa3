using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using Allavik.Windows.Interop;

namespace Allavik.Windows.Interactivity
{
  /// <summary>
  /// Takes the system frame off a window and, unless the border is to be shown, lets the
  /// outer edges of the client area resize it.
  /// </summary>
  public class BorderlessWindowBehavior : Behavior<Window>
  {
    const int WM_NCCALCSIZE = 0x0083;
    const int WM_NCHITTEST = 0x0084;

    const int HTLEFT = 10;
    const int HTRIGHT = 11;
    const int HTTOP = 12;
    const int HTTOPLEFT = 13;
    const int HTTOPRIGHT = 14;
    const int HTBOTTOM = 15;
    const int HTBOTTOMLEFT = 16;
    const int HTBOTTOMRIGHT = 17;

    /// <summary>
    /// Width in pixels of the band along the edges that resizes the window.
    /// </summary>
    const int ResizeBorderWidth = 6;

    readonly bool isShowBorder;
    HwndSourceHook hook;
    HwndSource hwndSource;

    /// <param name="isShowBorder">True keeps the system's sizing frame; false removes it.</param>
    public BorderlessWindowBehavior(bool isShowBorder)
    {
      this.isShowBorder = isShowBorder;
    }

    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.WindowStyle = WindowStyle.None;

      // The window is usually shown already when its template adds the behavior.
      if (new WindowInteropHelper(AssociatedObject).Handle != IntPtr.Zero)
      {
        AddHook();
      }
      else
      {
        AssociatedObject.SourceInitialized += OnSourceInitialized;
      }
    }

    protected override void OnDetaching()
    {
      AssociatedObject.SourceInitialized -= OnSourceInitialized;

      if (hwndSource != null)
      {
        hwndSource.RemoveHook(hook);
        hwndSource = null;
      }

      base.OnDetaching();
    }

    void OnSourceInitialized(object sender, EventArgs e)
    {
      AssociatedObject.SourceInitialized -= OnSourceInitialized;
      AddHook();
    }

    void AddHook()
    {
      var handle = new WindowInteropHelper(AssociatedObject).Handle;

      hwndSource = HwndSource.FromHwnd(handle);

      if (hwndSource == null)
      {
        return;
      }

      // The source holds its hooks weakly, so the behavior keeps the delegate.
      hook = WndProc;
      hwndSource.AddHook(hook);

      // Makes the system ask WM_NCCALCSIZE again, now through the hook.
      UnsafeNativeMethods.SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0,
        UnsafeNativeMethods.SWP_NOMOVE | UnsafeNativeMethods.SWP_NOSIZE | UnsafeNativeMethods.SWP_NOZORDER |
        UnsafeNativeMethods.SWP_NOACTIVATE | UnsafeNativeMethods.SWP_FRAMECHANGED);
    }

    IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (isShowBorder)
      {
        return IntPtr.Zero;
      }

      switch (msg)
      {
        case WM_NCCALCSIZE:
          if (wParam != IntPtr.Zero)
          {
            // The client area takes the whole window. A maximised window reaches past the
            // monitor by its frame, so that part is left out.
            if (AssociatedObject.WindowState == WindowState.Maximized)
            {
              var rect = (UnsafeNativeMethods.RECT)Marshal.PtrToStructure(lParam, typeof(UnsafeNativeMethods.RECT));
              var frameX = UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CXFRAME) + UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CXPADDEDBORDER);
              var frameY = UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CYFRAME) + UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CXPADDEDBORDER);

              rect.Left += frameX;
              rect.Top += frameY;
              rect.Right -= frameX;
              rect.Bottom -= frameY;
              Marshal.StructureToPtr(rect, lParam, false);
            }

            handled = true;
          }
          break;

        case WM_NCHITTEST:
          if (AssociatedObject.WindowState == WindowState.Normal &&
              (AssociatedObject.ResizeMode == ResizeMode.CanResize || AssociatedObject.ResizeMode == ResizeMode.CanResizeWithGrip))
          {
            var hit = HitTestEdges(hwnd, lParam);

            if (hit != 0)
            {
              handled = true;
              return new IntPtr(hit);
            }
          }
          break;
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// Returns the resize hit-test code for a screen point in lParam, or 0 inside the window.
    /// </summary>
    static int HitTestEdges(IntPtr hwnd, IntPtr lParam)
    {
      UnsafeNativeMethods.RECT rect;

      if (!UnsafeNativeMethods.GetWindowRect(hwnd, out rect))
      {
        return 0;
      }

      var value = lParam.ToInt64();
      int x = unchecked((short)(value & 0xFFFF));
      int y = unchecked((short)((value >> 16) & 0xFFFF));

      bool left = x < rect.Left + ResizeBorderWidth;
      bool right = x >= rect.Right - ResizeBorderWidth;
      bool top = y < rect.Top + ResizeBorderWidth;
      bool bottom = y >= rect.Bottom - ResizeBorderWidth;

      if (top && left) return HTTOPLEFT;
      if (top && right) return HTTOPRIGHT;
      if (bottom && left) return HTBOTTOMLEFT;
      if (bottom && right) return HTBOTTOMRIGHT;
      if (left) return HTLEFT;
      if (right) return HTRIGHT;
      if (top) return HTTOP;
      if (bottom) return HTBOTTOM;

      return 0;
    }
  }
}

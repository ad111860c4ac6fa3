// Stand-in for the Fasoo DRM SDK's native handle calls (ReleaseHandle, ADKBlockCapture): the stand-in manager hands out no native handle, so there is nothing to release or block.
namespace Allavik.ELibrary.DigitalRights.Fasoo
{
    using System;

    internal static class FasooHandleExtensions
    {
        public static void ReleaseHandle(this IntPtr handle, bool disposing)
        {
        }

        public static void ADKBlockCapture(this IntPtr handle, IntPtr hwnd, bool block)
        {
        }
    }
}

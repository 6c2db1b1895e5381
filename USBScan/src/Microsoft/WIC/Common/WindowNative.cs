/*
 * Native interop helpers: P/Invoke declarations for window procedures, process executable lookup
 * and hot keys, plus helpers to read a WinUI window's HWND and to resize a window in DPI-scaled
 * pixels.
 */
using Microsoft.UI.Xaml;
using System;
using System.Runtime.InteropServices;
using WinRT;

namespace Microsoft.WIC.Common
{
    public static class WindowNative
    {
        [DllImport("oleacc.dll", SetLastError = true)]
        public static extern IntPtr GetProcessHandleFromHwnd(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = false)]
        public static extern IntPtr GetWindowLongPtr(IntPtr ptr, int index);

        [DllImport("psapi.dll", CharSet = CharSet.Unicode)]
        public static extern int GetModuleFileNameExW(IntPtr hProcess, IntPtr hModule, System.Text.StringBuilder sFileName, int nSize);

        [DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern IntPtr CallWindowProc(
            IntPtr lpPrevWndFunc,
            IntPtr hWnd,
            uint Msg,
            IntPtr WParam,
            IntPtr LParam);

        /// <summary>
        /// The GUID must match the native IWindowNative interface, or the As cast in
        /// GetWindowsHandle fails.
        /// </summary>
        [ComImport, Guid("EECDBF0E-BAE9-4CB6-A68E-9598E1CB57BB")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IWindowNative
        {
            IntPtr WindowHandle { get; }
        }
        
        public static void SetWindowSize(IntPtr hwnd, int width, int height)
        {
            // account for DPI
            var dpi = PInvoke.User32.GetDpiForWindow(hwnd) / 96.0f;
            // GetDpiForWindow returns 96 at 100% scaling. At 144 DPI the factor is 1.5, so a width
            // of 500 becomes 750 physical pixels.
            width = (int)(width * dpi);
            height = (int)(height * dpi);

            // SWP_NOMOVE makes the 0,0 position ignored, so only the size changes.
            PInvoke.User32.SetWindowPos(hwnd, PInvoke.User32.SpecialWindowHandles.HWND_TOP,
                0, 0, width, height, PInvoke.User32.SetWindowPosFlags.SWP_NOMOVE);
        }

        public static IntPtr GetWindowsHandle(Window myWindow)
        {
            return myWindow.As<IWindowNative>().WindowHandle;
        }

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}

using Microsoft.UI.Xaml;
using PInvoke;
using System;
using System.Diagnostics;
using System.Text;

namespace Microsoft.WIC.Common
{
    /// <summary>
    /// The UWP application run time restricts multiple instances of the application to run.
    /// This class manually enforces this restriction.
    /// </summary>
    public partial class SingleInstanceApplication : Application
    {
        /// <summary>
        /// Runs before any XAML is loaded, so a duplicate instance exits before it builds a window.
        /// </summary>
        public SingleInstanceApplication()
        {
            if (!CheckUniqueOrUnhide())
            {
                Exit();
            }
        }

        /// <summary>
        /// Listen for when a second instance of the application is opened.
        /// </summary>
        /// <returns>Order for app to keep running or exit</returns>
        protected bool CheckUniqueOrUnhide()
        {
            // The executable path is kept for IterateWindows, which looks for a window of this same
            // program.
            var currentProcess = Process.GetCurrentProcess();
            m_fullPath = currentProcess.MainModule.FileName;
            // EnumWindows stops early when the callback returns false and then returns false
            // itself, which makes the constructor exit.
            return User32.EnumWindows(IterateWindows, IntPtr.Zero);
        }

        const int GWL_STYLE = -16;
        const long WS_OVERLAPPEDWINDOW = 0x00CF0000;

        string m_fullPath = string.Empty;

        /// <summary>
        /// Called for each top-level window: a main window (caption, frame and system menu) of this
        /// same program is unhidden, and the walk stops there.
        /// </summary>
        bool IterateWindows(IntPtr hwnd, IntPtr lParam)
        {
            var fileName = new StringBuilder(1024);
            WindowNative.GetModuleFileNameExW(WindowNative.GetProcessHandleFromHwnd(hwnd), IntPtr.Zero, fileName, fileName.Capacity);
            var style = (long)WindowNative.GetWindowLongPtr(hwnd, GWL_STYLE);
            if (string.Equals(fileName.ToString(), m_fullPath, StringComparison.OrdinalIgnoreCase) &&
                (style & WS_OVERLAPPEDWINDOW) == WS_OVERLAPPEDWINDOW)
            {
                User32.ShowWindow(hwnd, User32.WindowShowStyle.SW_SHOW);
                return false;
            }
            return true;
        }
    }
}

using Microsoft.UI.Xaml;
using PInvoke;
using System;
using System.Diagnostics;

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
            // The executable path is read here but never passed to IterateWindows.
            var currentProcess = Process.GetCurrentProcess();
            var fullPath = currentProcess.MainModule.FileName;
            // EnumWindows stops early when the callback returns false and then returns false
            // itself, which makes the constructor exit.
            return User32.EnumWindows(IterateWindows, IntPtr.Zero);
        }
    }
}

// Stand-in for the PInvoke.User32 package, which is not served: only the members that the app
// (002) calls, each a real call into user32.dll. Windows only; SetWindowLongPtr exists in 64-bit
// Windows only.
using System;
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static class User32
    {
        /// <summary>
        /// Called for each top-level window; returning false stops the walk.
        /// </summary>
        public delegate bool WNDENUMPROC(IntPtr hwnd, IntPtr lParam);

        public enum WindowShowStyle
        {
            SW_HIDE = 0,
            SW_SHOW = 5
        }

        public enum WindowLongIndexFlags
        {
            GWLP_WNDPROC = -4
        }

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOMOVE = 0x0002
        }

        public static class SpecialWindowHandles
        {
            public static readonly IntPtr HWND_TOP = IntPtr.Zero;
        }

        /// <summary>
        /// Returns false when the callback stopped the walk.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        /// <summary>
        /// Returns the value that the index held before.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, WindowLongIndexFlags nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern int GetDpiForWindow(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);
    }
}

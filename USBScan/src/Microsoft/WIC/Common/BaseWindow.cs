/*
 * Hooks the native message loop of a WinUI window. The constructor gets the window's HWND and
 * replaces its window procedure with WndProc. WndProc turns close, size, hot key and menu command
 * messages into the four events, then passes every message except WM_CLOSE on to the saved
 * original procedure. Show, hide and hot key registration all act on that same handle.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;
using Windows.Foundation;

namespace Microsoft.WIC.Common
{
    public partial class BaseWindow : Window, IBaseWindow
    {
        nint m_windowHandle;
        nint m_originalWndProc;
        /// <summary>
        /// Kept in a field so the delegate stays reachable while native code holds a pointer to it;
        /// if it were collected, messages sent to the window would call freed code.
        /// </summary>
        WindowProc m_wndProc;
        public BaseWindow()
        {
            m_windowHandle = WindowNative.GetWindowsHandle(this);
            SetWindowProc();
        }

        public void SetWindowProc()
        {
            m_wndProc = new WindowProc(WndProc);
            // SetWindowLongPtr returns the previous procedure, which WndProc needs in order to
            // forward messages it does not consume.
            m_originalWndProc = PInvoke.User32.SetWindowLongPtr(m_windowHandle, PInvoke.User32.WindowLongIndexFlags.GWLP_WNDPROC,
                System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_wndProc));
        }

        const uint WM_SIZE = 0x0005;
        const uint WM_CLOSE = 0x0010;
        const uint WM_COMMAND = 0x0111;
        const uint WM_HOTKEY = 0x0312;

        /// <summary>
        /// Raises the window's events. WM_CLOSE stops here, so closing only hides the window; every
        /// other message goes on to the original procedure.
        /// </summary>
        nint WndProc(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            switch (msg)
            {
                case WM_CLOSE:
                    Closing?.Invoke(this, EventArgs.Empty);
                    return 0;
                case WM_SIZE:
                    // For WM_SIZE, wParam is the Win32 sizing type (restored, minimized, maximized
                    // and so on), not a dimension.
                    Resizing?.Invoke(this, (int)wParam);
                    break;
                case WM_HOTKEY:
                    // For WM_HOTKEY, wParam is the id that was passed to RegisterHotKey, so
                    // handlers can tell registered keys apart.
                    Hotkey?.Invoke(this, (int)wParam);
                    break;
                case WM_COMMAND:
                    // The low word is the menu item's id.
                    Menu?.Invoke(this, (int)wParam & 0xFFFF);
                    break;
            }
            return WindowNative.CallWindowProc(m_originalWndProc, hWnd, msg, wParam, lParam);
        }

        public void HideWindow()
        {
            PInvoke.User32.ShowWindow(m_windowHandle, PInvoke.User32.WindowShowStyle.SW_HIDE);
        }

        public void ShowWindow()
        {
            PInvoke.User32.ShowWindow(m_windowHandle, PInvoke.User32.WindowShowStyle.SW_SHOW);
        }

        public bool RegisterHotKey(int hotKeyId, uint fsModifiers, uint vk)
        {
            return WindowNative.RegisterHotKey(Hwnd, hotKeyId, fsModifiers, vk);
        }

        public bool UnregisterHotKey(int hotKeyId)
        {
            return WindowNative.UnregisterHotKey(Hwnd, hotKeyId);
        }

        public nint Hwnd => m_windowHandle;
        public event TypedEventHandler<object, object> Closing;
        public event TypedEventHandler<object, int> Hotkey;
        public event TypedEventHandler<object, int> Menu;
        public event TypedEventHandler<object, int> Resizing;
    }
}

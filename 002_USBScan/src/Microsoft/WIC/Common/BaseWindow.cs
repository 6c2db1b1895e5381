using System;
using Microsoft.UI.Xaml;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;
using Windows.Foundation;

namespace Microsoft.WIC.Common
{
    public partial class BaseWindow : Window, IBaseWindow
    {
        /// <summary>
        /// Native handle of this window, read once in the constructor and used for every User32
        /// call below.
        /// </summary>
        nint m_windowHandle;
        nint m_originalWndProc;
        /// <summary>
        /// Kept in a field so the delegate stays alive while native code holds a pointer to it; if
        /// it were collected, the next window message would call freed memory.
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
            // The return value is the previous window procedure, kept so messages can be handed on
            // to it.
            m_originalWndProc = PInvoke.User32.SetWindowLongPtr(m_windowHandle, PInvoke.User32.WindowLongIndexFlags.GWLP_WNDPROC,
                System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_wndProc));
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

        /// <summary>
        /// Same handle as m_windowHandle, so hotkeys register against this window.
        /// </summary>
        public nint Hwnd => m_windowHandle;
        public event TypedEventHandler<object, object> Closing;
        public event TypedEventHandler<object, int> Hotkey;
        public event TypedEventHandler<object, int> Menu;
        public event TypedEventHandler<object, int> Resizing;
    }
}

/*
 * Main application window. It draws its own title bar, hosts a frame that is navigated to
 * ScanPage, and handles the Closing event by hiding itself. Because BaseWindow stops WM_CLOSE, the
 * close button only hides the window.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.WIC.Common;
using PInvoke;

namespace USBScan
{
    public sealed partial class MainWindow : BaseWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Closing += OnClosing;
            SetCustomTitleBar();
        }

        public void NavigateToDefaultPage()
        {
            rootFrame.Navigate(typeof(ScanPage), true);
        }

        public void SetCustomTitleBar()
        {
            ExtendsContentIntoTitleBar = true;
            SetTitleBar(customTitleBar);
        }

        /// <summary>
        /// Sizes are given in 96-DPI units. At 120 DPI the factor is 1.25, so 500 by 185 becomes
        /// 625 by 231 physical pixels.
        /// </summary>
        public void SetWindowSize(int width, int height)
        {
            // account for DPI
            var dpi = User32.GetDpiForWindow(Hwnd) / 96.0f;
            width = (int)(width * dpi);
            height = (int)(height * dpi);

            User32.SetWindowPos(Hwnd, User32.SpecialWindowHandles.HWND_TOP,
                0, 0, width, height, User32.SetWindowPosFlags.SWP_NOMOVE);
        }

        /// <summary>
        /// Hides rather than closes, so the window and its state remain available to ShowWindow.
        /// </summary>
        private void OnClosing(object sender, object args)
        {
            HideWindow();
        }
    }
}

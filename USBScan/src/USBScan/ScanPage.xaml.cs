using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.WIC.WindowsMaster.AntiVirus.ViewModels;
using Microsoft.WIC.Library.USBManager;
using Microsoft.WIC.WindowsMaster.AntiVirus.Models.Enums;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;
using Microsoft.ApplicationInsights;
using System.Diagnostics;
using Microsoft.WIC.WindowsMaster.Common.Extensions;

namespace USBScan
{
    /// <summary>
    /// Main canvas of Malware Scanning.
    /// </summary>
    public sealed partial class ScanPage : Page
    {
        /// <summary>
        /// Malware scanning feature view model.
        /// </summary>
        private readonly AntiVirusViewModel AntiVirusViewModel;

        /// <summary>
        /// USB operation object activated by USB event.
        /// </summary>
        private readonly USBManager USBManager;

        /// <summary>
        /// TelemetryClient object for app insights event tracking.
        /// </summary>
        private readonly TelemetryClient TelemetryClient;

        /// <summary>
        /// Main window object for subscribing onClose and onResize event to track app insights.
        /// </summary>
        private readonly IBaseWindow MainWindow;

        /// <summary>
        /// Timer for checking whether the scanning begins after 10 seconds from the start of the App.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Start scanning time is used for tracking scan duration.
        /// </summary>
        private DateTime ScanStartTime;

        /// <summary>
        /// Start Cleaning time is used for tracking clean duration.
        /// </summary>
        private DateTime CleanStartTime;

        /// <summary>
        /// scan folder path.
        /// </summary>
        private string folderPath = string.Empty;

        /// <summary>
        /// current window status.
        /// </summary>
        private ViewType ActiveView = ViewType.Idle;
        /// <summary>
        /// Start at -1, which no status value casts to, so the first status seen always counts as a
        /// change. Each value holds the last ScanStatus or CleanStatus as an int, and
        /// ActiveViewTrack compares it on every binding pass.
        /// </summary>
        private int LastScanStatusIntValue = -1;
        private int LastCleanStatusIntValue = -1;

        private int notificationHeight = 48;
        private int threatListHeaderHeight = 32;
        private int threatListItemHeight = 110;
        private int maxThreatListItem = 3;

        /// <summary>
        /// Intilialize scanning feature page.
        /// </summary>
        public ScanPage()
        {
            this.AntiVirusViewModel = Ioc.Default.GetRequiredService<AntiVirusViewModel>();
            this.USBManager = Ioc.Default.GetRequiredService<USBManager>();
            this.TelemetryClient = Ioc.Default.GetRequiredService<TelemetryClient>();
            this.MainWindow = Ioc.Default.GetRequiredService<IBaseWindow>();
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromSeconds(10);
            this.timer.Tick += timer_Tick;
            this.InitializeComponent();

            this.USBManager.OnUSBDriveChanged += OnUSBDriveChanged;
            this.MainWindow.Closing += OnClosing;
            this.MainWindow.Resizing += OnResize;
        }

        /// <summary>
        /// track main window resize event.
        /// </summary>
        private void OnResize(object sender, int args)
        {
            // Only the resize event whose argument is 1 is tracked, and it is labeled "1".
            if (args == 1)
            {
                TrackEvent("1");

            }
        }

        /// <summary>
        /// track app close event.
        /// </summary>
        private void OnClosing(object sender, object args)
        {
            TrackEvent("2");
        }

        /// <summary>
        /// Track window user operation with app insights event.
        /// </summary>
        private void TrackEvent(string value)
        {
            // The event is named after the current view, and each view adds its own action key.
            // Views outside this switch log nothing.
            switch (this.ActiveView)
            {
                case ViewType.Idle:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "show_click", value });
                    break;
                case ViewType.Scanning:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "check_click", value });
                    break;
                case ViewType.ScanCompletedClean:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "result_false_click", value });
                    break;
                case ViewType.ScanCompletedThreatFound:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "result_true_click", value });
                    break;
                case ViewType.Cleaning:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "antivirus_click", value });
                    break;
                case ViewType.CleanCompleted:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "antivirus_result_click", value });
                    break;
            }
        }

        protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // the window was shown for an inserted USB drive, so scan the current drive.
            if (e.Parameter is true)
            {
                this.CheckCurrentUsbDrive();
            }
            else
            {
                base.OnNavigatedTo(e);
            }
        }

        /// <summary>
        /// Show the window and scan the last inserted USB drive, if there is one.
        /// </summary>
        private void CheckCurrentUsbDrive()
        {
            string path = this.USBManager.GetLastUsbDrivePath();
            // A null path means there is no last USB drive, so the window stays as it is and no
            // scan starts.
            if (path != null)
            {
                // The hide timer is stopped so that it cannot hide the window that was just shown
                // for this drive.
                if (timer.IsEnabled)
                {
                    timer.Stop();
                }
                App.CurrentApp.ShowWindow();
                // Notifications are collapsed and the window goes back to its default size before
                // the new scan. Otherwise a banner from the previous result would stay visible.
                this.dismissNotification_Click();

                this.scanUsb(path);
            }
        }

        /// <summary>
        /// Hide the application window after app starts 10 seconds if the Scan function isn't automatically activated by USB.
        /// </summary>
        private void timer_Tick(object sender, object e)
        {
            // The window is hidden only once, because the timer stops itself after the first tick.
            App.CurrentApp.HideWindow();
            timer.Stop();
        }

        /// <summary>
        /// Action for USB insert or remove event raised by USBManager.
        /// </summary>
        /// <param name="eventType">insert or remove.</param>
        /// <param name="path">USB drive.</param>
        private void OnUSBDriveChanged(Microsoft.WIC.Library.USBManager.EventType eventType, string path)
        {
            if (eventType == Microsoft.WIC.Library.USBManager.EventType.Inserted)
            {
                // check if  can start a new scan or not.
                if (AntiVirusViewModel.ScanStatus != ScanStatus.Scanning && AntiVirusViewModel.ScanStatus != ScanStatus.CancelingScan &&
                    AntiVirusViewModel.CleanStatus != CleanStatus.Cleaning && AntiVirusViewModel.CleanStatus != CleanStatus.CancelingClean)
                {
                    // The USB event can arrive off the UI thread. Showing the window, resizing it
                    // and starting the scan must run on the page's dispatcher.
                    DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, delegate
                    {
                        if (timer.IsEnabled)
                        {
                            timer.Stop();
                        }

                        // show app window.
                        App.CurrentApp.ShowWindow();

                        // if the notification is shown, make it dismissed before scanning.
                        this.dismissNotification_Click();

                        // start a new scan.
                        this.scanUsb(path);
                    });
                }
            }
            else if (eventType == Microsoft.WIC.Library.USBManager.EventType.Removed)
            {
                // reset view after USB is removed.
                if (path == this.folderPath)
                {
                    DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, delegate
                    {
                        AntiVirusViewModel.ScanStatus = ScanStatus.Idle;
                    });
                    // This line runs right away, before the enqueued Idle reset. openUSB_Click
                    // would then open Explorer with an empty path.
                    this.folderPath = string.Empty;
                }
            }
        }

        /// <summary>
        /// save path and start a new scan.
        /// </summary>
        private void scanUsb(string path)
        {
            // folderPath is kept so that Remove events can be matched, and so that Explorer opens
            // on this drive.
            this.folderPath = path;
            this.AntiVirusViewModel.CustomScanPath = path;
            // The scan type 2 is passed to the view model's scan command. Its meaning is defined by
            // AntiVirusViewModel.
            this.AntiVirusViewModel.ScanStartCommand.Execute(2);
        }

        /// <summary>
        /// notification view visibility for no threat found
        /// </summary>
        private Visibility getNoThreatNotificationVisibility(ScanStatus status)
        {
            if (status == ScanStatus.CompletedClean)
            {
                // This binding converter also resizes the window as a side effect. For example,
                // App.defaultHeight plus 48 leaves room for the 48-high notification row above the
                // scan grid.
                int notificationsize = App.defaultHeight + notificationHeight;
                App.CurrentApp.SetWindowSize(App.defaultWidth, notificationsize);
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// notification view visibility for threat cleaned
        /// </summary>
        private Visibility getThreatCleanedNotificationVisibility(CleanStatus cleanStatus)
        {
            if (cleanStatus == CleanStatus.CompletedClean)
            {
                int notificationsize = App.defaultHeight + notificationHeight;
                App.CurrentApp.SetWindowSize(App.defaultWidth, notificationsize);
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// notification view visibility for  threat found.
        /// </summary>
        private Visibility getThreatFoundNotificationVisibility(ScanStatus status, uint threatCount, bool IsShowUSBThreatList)
        {
            if (!IsShowUSBThreatList && status == ScanStatus.CompletedThreatFound && threatCount > 0)
            {
                int notificationsize = App.defaultHeight + notificationHeight;
                App.CurrentApp.SetWindowSize(App.defaultWidth, notificationsize);
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Image action for scaning icon.
        /// </summary>
        private Visibility getScanningImgVisibility(ScanStatus status)
        {
            return status == ScanStatus.Scanning ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// image  action for clean icon.
        /// </summary>
        private Visibility getCleaningImgVisibility(CleanStatus cleanStatus)
        {
            return cleanStatus == CleanStatus.Cleaning ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Image action for clean success icon
        /// </summary>
        private Visibility getSafeImgVisibility(ScanStatus status, CleanStatus cleanStatus)
        {
            return (status == ScanStatus.CompletedClean || cleanStatus == CleanStatus.CompletedClean) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// image action for threat icon.
        /// </summary>
        private Visibility getThreatImgVisibility(ScanStatus status, uint threatCount)
        {
            return (status == ScanStatus.CompletedThreatFound && threatCount > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Image action for default icon.
        /// </summary>
        private Visibility getDefaultImgVisibility(ScanStatus status, CleanStatus cleanStatus, uint threatCount)
        {
            // The default icon shows exactly when neither the safe icon nor the threat icon is
            // visible.
            return (this.getSafeImgVisibility(status, cleanStatus) != Visibility.Visible && this.getThreatImgVisibility(status, threatCount) != Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// text actions for USB not insert.
        /// </summary>
        private Visibility getVisibilityWithoutUSB(ScanStatus status)
        {
            if (status == ScanStatus.Idle)
            {
                // Whenever the view falls back to Idle, the 10-second timer restarts, so the
                // window hides again if no drive arrives. A later insert stops the timer before
                // scanning.
                timer.Start();
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// text actions for USB insert.
        /// </summary>
        private Visibility getVisibilityWithUSB(ScanStatus status)
        {
            return status != ScanStatus.Idle ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Total Content visibility action.
        /// </summary>
        private Visibility getTotalScanContentVisibility(ScanStatus status, CleanStatus cleanStatus)
        {
            // Scan totals are hidden while there is nothing finished to report: when idle, while
            // scanning or canceling, or during a clean.
            var isScanActive = status == ScanStatus.Idle ||
                status == ScanStatus.CancelingScan ||
                status == ScanStatus.Scanning ||
                cleanStatus == CleanStatus.Cleaning;

            return isScanActive ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// progress visibility action.
        /// </summary>
        private Visibility getCleanVirusProgressVisibility(CleanStatus cleanStatus)
        {
            return cleanStatus == CleanStatus.Cleaning ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Visibility of threat list in notification window.
        /// </summary>
        private Visibility getThreatListVisibility(ScanStatus status, uint threatCount, bool IsShowUSBThreatList)
        {
            if (IsShowUSBThreatList && status == ScanStatus.CompletedThreatFound && threatCount > 0)
            {
                // The window grows for at most maxThreatListItem rows. Longer lists scroll inside
                // the ScrollViewer, which has MaxHeight 330 (3 × 110). For example, 5 threats give
                // App.defaultHeight + 32 + 3 × 110, and 2 threats give App.defaultHeight + 32 +
                // 220.
                int itemsize = threatCount > maxThreatListItem ? maxThreatListItem : (int)threatCount;
                int notificationsize = App.defaultHeight + threatListHeaderHeight + (itemsize * threatListItemHeight);
                App.CurrentApp.SetWindowSize(App.defaultWidth, notificationsize);
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Button Actionss
        /// </summary>
        private Visibility getButtonVisibility(ScanStatus status, ButtonType type, CleanStatus cleanStatus, uint threatCount)
        {
            // track
            this.ActiveViewTrack(status, cleanStatus);
            switch (type)
            {
                case ButtonType.StartScan:
                    if (status == ScanStatus.Idle)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case ButtonType.Scaning:
                    if (status == ScanStatus.Scanning)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case ButtonType.OpenUSB:
                case ButtonType.ProvideFeedback:
                    if (status == ScanStatus.CompletedClean || cleanStatus == CleanStatus.CompletedClean)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case ButtonType.CleanThreat:
                case ButtonType.OpenDirectly:
                    // Cleaning hides these buttons, and the separate disabled Cleaning button
                    // takes their place.
                    if (status == ScanStatus.CompletedThreatFound && threatCount > 0 && cleanStatus != CleanStatus.Cleaning)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case ButtonType.Cleaning:
                    if (cleanStatus == CleanStatus.Cleaning)
                    {
                        return Visibility.Visible;
                    }
                    break;
            }
            return Visibility.Collapsed;
        }


        private void ActiveViewTrack(ScanStatus status, CleanStatus cleanStatus)
        {
            int statusInt = (int)status;
            // Interlocked.Exchange stores the new value and returns the old one, so the telemetry
            // below runs only when the status actually changes. Bindings re-evaluate
            // getButtonVisibility once per button for every update, and the same status arrives
            // many times in a row.
            if (Interlocked.Exchange(ref this.LastScanStatusIntValue, statusInt) != statusInt)
            {
                if (status == ScanStatus.Scanning)
                {
                    this.ActiveView = ViewType.Scanning;
                    this.ScanStartTime = DateTime.Now;
                }
                else if (status == ScanStatus.CompletedClean || status == ScanStatus.CompletedCleanCanceled)
                {
                    // A canceled scan reports 0 for check_result and a completed one reports 1.
                    // Both move to the clean-result view.
                    this.TelemetryClient.TrackMetric("check_result", (status == ScanStatus.CompletedClean ? 1 : 0));
                    this.ActiveView = ViewType.ScanCompletedClean;
                    // The duration is whole seconds since ScanStartTime, which was set when
                    // Scanning was last seen. It is truncated, so 12.9 s is reported as 12.
                    this.TelemetryClient.TrackMetric("check_duration",  (int)(DateTime.Now - this.ScanStartTime).TotalSeconds);
                }
                else if (status == ScanStatus.CompletedThreatFound)
                {
                    this.ActiveView = ViewType.ScanCompletedThreatFound;
                    this.TelemetryClient.TrackMetric("check_duration",  (int)(DateTime.Now - this.ScanStartTime).TotalSeconds);
                }
            }

            int cleanStatusInt = (int)cleanStatus;
            if (Interlocked.Exchange(ref this.LastCleanStatusIntValue, cleanStatusInt) != cleanStatusInt)
            {
                if (cleanStatus == CleanStatus.Cleaning)
                {
                    // Starting a clean logs its click against the view it leaves, which is the
                    // threat-found view, before ActiveView switches to Cleaning.
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "result_true_click", "4" });
                    this.ActiveView = ViewType.Cleaning;
                    this.CleanStartTime = DateTime.Now;
                }
                else if (cleanStatus == CleanStatus.CompletedClean || cleanStatus == CleanStatus.CompletedCleanCanceled)
                {
                    this.TelemetryClient.TrackMetric("antivirus_result", (cleanStatus == CleanStatus.CompletedClean) ? 1 : 0);
                    this.ActiveView = ViewType.CleanCompleted;
                    this.TelemetryClient.TrackMetric("antivirus_duration",  (int)(DateTime.Now - this.CleanStartTime).TotalSeconds);
                }
            }
        }

        /// <summary>
        /// start scan action: scans the last inserted USB drive.
        /// </summary>
        private void startScan_Click(object sender, RoutedEventArgs e)
        {
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
            string path = this.USBManager.GetLastUsbDrivePath();
            this.scanUsb(path);
        }

        /// <summary>
        /// Action for the button name is 'Open USB in Explorer' 
        /// Open file explorer.
        /// </summary>
        private void openUSB_Click(object sender, RoutedEventArgs e)
        {
            // Explorer is opened on folderPath, the drive that was last scanned. The switch
            // afterwards logs the click under action "3" for the result views only.
            Process.Start(new ProcessStartInfo("explorer.exe", this.folderPath))?.Dispose();
            switch (this.ActiveView)
            {
                case ViewType.ScanCompletedClean:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "result_false_click", "3" });
                    break;
                case ViewType.ScanCompletedThreatFound:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "result_true_click", "3" });
                    break;
                case ViewType.CleanCompleted:
                    this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "antivirus_result_click", "3" });
                    break;
            }
        }

        /// <summary>
        /// Close notification window.
        /// </summary>
        private void dismissNotification_Click()
        {
            noThreatNotification.Visibility = Visibility.Collapsed;
            threatCleanedNotification.Visibility = Visibility.Collapsed;
            threatFoundNotification.Visibility = Visibility.Collapsed;
            App.CurrentApp.SetWindowSize(App.defaultWidth, App.defaultHeight);
        }

        /// <summary>
        /// Close and resize notification window.
        /// </summary>
        private void dismissNotification_Click(object sender, RoutedEventArgs e)
        {
            noThreatNotification.Visibility = Visibility.Collapsed;
            threatCleanedNotification.Visibility = Visibility.Collapsed;
            threatFoundNotification.Visibility = Visibility.Collapsed;
            App.CurrentApp.SetWindowSize(App.defaultWidth, App.defaultHeight);
        }

        /// <summary>
        /// Show threat list when click viewThreat hyper link.
        /// </summary>
        private void viewThreatList_Click(object sender, RoutedEventArgs e)
        {
            // The banner is hidden first and the window is set to the default size. Setting
            // IsShowUSBThreatList then lets the threat-list binding grow the window to fit the
            // list.
            threatFoundNotification.Visibility = Visibility.Collapsed;
            App.CurrentApp.SetWindowSize(App.defaultWidth, App.defaultHeight);
            AntiVirusViewModel.IsShowUSBThreatList = true;
        }

        /// <summary>
        /// Action for the threat VIew more hyper link and show the threat Dialog.
        /// </summary>
        private async void viewMore_Click(object sender, RoutedEventArgs e)
        {
            // DataContext is the AntiVirusThreatViewModel of the clicked row, because the
            // ItemTemplate is typed as that class.
            var item = (AntiVirusThreatViewModel)((HyperlinkButton)sender).DataContext;
            virusDialog.Content = new VirusDialogContent(item.Threat);

            await this.virusDialog.ShowAsync();
        }

        /// <summary>
        /// Hide the list of threat when  clicking the button in the top right corner of the notification window.
        /// </summary>
        private void closeThreatList_Click(object sender, RoutedEventArgs e)
        {
            AntiVirusViewModel.IsShowUSBThreatList = false;
            // Closing the list gives the window back the 48-high banner row and shows the
            // threat-found banner directly.
            int notificationsize = App.defaultHeight + notificationHeight;
            App.CurrentApp.SetWindowSize(App.defaultWidth, notificationsize);
            threatFoundNotification.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Jumped to the browser when click bottom message hyper link 'Provide Feedback'
        /// </summary>
        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://forms.office.com/r/FEEDBACK_FORM_ID";
            // The link is opened through "cmd /c start", with CreateNoWindow set so that no
            // console window flashes.
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true })?.Dispose();

            this.TelemetryClient.TrackEvent(this.ActiveView.ToString(), new string[] { "antivirus_result_click", "4" });
        }
    }
}

/*
 * Starts the application. The constructor builds the dependency injection container, resolves the
 * logger and telemetry client from it, and hooks the unhandled-exception handlers before loading
 * XAML. OnLaunched creates the main window and runs the IInitializable services. If they report
 * failure, it shows an error page; otherwise it shows the scan page and starts auto-update. Other
 * code reaches the window through CurrentApp.
 */
using System;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Microsoft.WIC.CommonLibs;
using Microsoft.WIC.CommonLibs.AutoUpdate;
using Microsoft.WIC.CommonLibs.Interfaces;
using Microsoft.WIC.USBScan.Service.Extensions;
using Microsoft.WIC.WindowsMaster.Common;
using Microsoft.WIC.WindowsMaster.Common.Extensions;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;

namespace USBScan
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Microsoft.WIC.Common.SingleInstanceApplication, IXamlMetadataProvider
    {
        /// <summary>
        /// Initializes the singleton application object.
        /// </summary>
        public App()
        {
            var serviceCollection = new ServiceCollection();
            // The factory reads m_window when IBaseWindow is first resolved, so resolution must
            // wait until OnLaunched has assigned the window. The collection also registers itself.
            serviceCollection.AddSingleton<IBaseWindow, MainWindow>(s => m_window)
                .AddSingleton<IServiceCollection>(serviceCollection)
                .AddSingleton<IUpdateClient, UpdateClient>()
                .AddUSBScanService();
            // GetRequiredService throws if the registrations above do not supply ILogger<App> or
            // TelemetryClient.
            Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());
            _logger = Ioc.Default.GetRequiredService<ILogger<App>>();
            _telemetryClient = Ioc.Default.GetRequiredService<TelemetryClient>();
            _logger.LogInformation("App starting");
            // Hooked before InitializeComponent so the handlers are in place while the XAML loads.
            SetUnhandledExceptionHandler();
            InitializeComponent();
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.  Other entry points
        /// will be used such as when the application is launched to open a specific file.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            m_window = new MainWindow();
            m_window.Title = "U盘查杀";
            // On failure, the error page uses the standard title bar at 450 by 200. The method
            // returns before navigation and before AutoUpdateService is resolved.
            if (!CommonExtensions.IocRunAll<IInitializable>(x => x.Initialize()))
            {
                m_window.Content = new ExitDialog("发生错误，请稍后再试");
                m_window.ExtendsContentIntoTitleBar = false;
                m_window.SetWindowSize(450, 200);
                m_window.Activate();
                return;
            }

            m_window.SetWindowSize(defaultWidth, defaultHeight);
            m_window.Activate();
            m_window.NavigateToDefaultPage();
            _logger.LogInformation("App started");
            // Resolved last, once the window is up, and kept in a field.
            _autoUpdateService = Ioc.Default.GetRequiredService<AutoUpdateService>();
        }

        private void SetUnhandledExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledExceptionHandler;
            UnhandledException += AppUnhandledExceptionHandler;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskSchedulerUnhandledExceptionHandler;
        }

        private void TaskSchedulerUnhandledExceptionHandler(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            // Passes isTerminating false, so unobserved task failures are logged and the app keeps
            // running.
            UnhandledExceptionHandler(e.Exception.InnerException, false);
        }

        private void AppUnhandledExceptionHandler(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            // Uses the default isTerminating true, so every unhandled XAML exception ends the app
            // after logging.
            UnhandledExceptionHandler(e.Exception);
        }

        private void AppDomainUnhandledExceptionHandler(object sender, System.UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case the cast yields null and the
            // unknown-object message is logged.
            UnhandledExceptionHandler(e.ExceptionObject as Exception, e.IsTerminating);
        }

        private void UnhandledExceptionHandler(Exception? ex, bool isTerminating = true)
        {
            // Logging errors are swallowed so that Exit is still reached when isTerminating is
            // true.
            try
            {
                if (ex == null)
                    _logger?.LogCritical("Caught unhandle exception: exception object is unknown");
                else
                    _logger?.LogCritical(ex, "Caught unhandle exception");
            }
            catch
            {
                // ignored
            }

            if (isTerminating)
                Exit();
        }

        public static App? CurrentApp => Current as App;

        public void SetWindowSize(int width, int height)
        {
            m_window.SetWindowSize(width, height);
        }

        public void ShowWindow()
        {
            m_window.ShowWindow();
            _telemetryClient.TrackEvent("ShowWindow",
                new[] { "show_view_time", $"{DateTime.Now:G}" });
        }

        public void HideWindow()
        {
            m_window.HideWindow();
        }


        public static int defaultWidth = 500;
        public static int defaultHeight = 185;
        private readonly ILogger<App> _logger;
        private readonly TelemetryClient _telemetryClient;

        private MainWindow m_window;
        private AutoUpdateService? _autoUpdateService;
    }
}

/*
 * Sets up and runs the WPF application process. The constructor loads the service modules, opens
 * the file log, upgrades the stored data and settings, and fixes the cultures. OnStartup then
 * configures analytics, reads the command line and shows a splash screen. It starts store
 * initialisation, builds the main window and finally hands any file arguments to the player.
 * Activate brings later launches into this running instance. RateAndReview prompts for a store
 * review on one chosen launch count.
 */
using System;
using JalnoZa.Common;
using JalnoZa.Logger;
using Newtonsoft.Json;
using System.Reflection;
using Windows.Globalization;
using Windows.Services.Store;
using Windows.Storage;
using WinRT.Interop;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Boom3D.Data;
using Boom3D.Store;
using Loc;
using Boom3D.Properties;
using Boom3D.ViewModels;
using Boom3D.Views;
using Boom3D.Helpers;
using Foundation.Core;
using Microsoft.VisualBasic.ApplicationServices;
using CommandLine;
using System.Linq;
using System.Threading;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Boom3D
{
    public partial class App : Application
    {
        #region Fields

        /// <summary>
        /// Assigned in OnStartup; RateAndReview uses it again after a successful review.
        /// </summary>
        private IStore _store;
        /// <summary>
        /// Stays null when the process was started by a toast activation, and RateAndReview relies
        /// on that.
        /// </summary>
        private Chrome _window;

        private static readonly Version VersionFull = ServiceProvider.AppVersion;
        private readonly ILogger _fileLogger;

        private readonly IAnalytics _analytics;

        #endregion

        #region Properties

        /// <summary>
        /// Replaced only when the command line parses successfully; otherwise every option keeps
        /// its default value.
        /// </summary>
        public static CmdOptions CmdOptions { get; private set; } = new CmdOptions();

        public static DateTime LaunchDateTime { get; private set; }
        public static string SystemLanguageCode { get; private set; }
        public static string SystemCountryCode { get; private set; }
        public static GeographicRegion GeographicRegion { get; private set; }
        internal static string ProductName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

        public static string StrAppVersion
        {
            get { return $"{VersionFull.Major}.{VersionFull.Minor}.{VersionFull.Build}"; }
        }

        internal static readonly string LocalAppDataFolder =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        #endregion

        internal App()
        {
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            SessionEnding += OnSessionEnding;
            // The modules must be loaded before the ServiceProvider.Get calls below can resolve
            // the logger and analytics.
            ServiceProvider.LoadModule(new MainModule());
            ServiceProvider.LoadModule(new CoreModule());
            ServiceProvider.LoadModule(new ViewModelModule());
            _fileLogger = ServiceProvider.Get<ILogger>();
            _analytics = ServiceProvider.Get<IAnalytics>();
            // A full file path under the machine-wide common application data folder, not only a
            // directory.
            var strLogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BoomLogs", "logs.txt");
            _fileLogger.CreateAsync(strLogDirectory);
            _fileLogger.RecordEvent("==========================", null);
            _fileLogger.RecordEvent("App()", StrAppVersion);
            UpgradeApp();

            // An index of 0 keeps the operating system's UI culture; any higher index applies the
            // stored culture name.
            if (Settings.Default.UI.LanguageSelectedIndex > 0)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.UI.Language);
            }

            // Read after the override, so this reports the user's chosen UI language when one is
            // set.
            SystemLanguageCode = System.Globalization.CultureInfo.CurrentUICulture.Name;
            // OnStartup later overwrites this with the two-letter code from GeographicRegion.
            SystemCountryCode = System.Globalization.RegionInfo.CurrentRegion.Name;
            // Formatting culture is pinned to en-US without user overrides, for new threads and
            // the current one, while the UI culture can stay localised.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US", false);
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, brings the main window forward and
        /// passes the new launch's command line to the player; any exception is logged, not
        /// rethrown.
        /// </summary>
        public void Activate(StartupNextInstanceEventArgs eventArgs)
        {
            try
            {
                Dispatcher?.Invoke(() =>
                {
                    (MainWindow)?.Activate();
                    BoomPlayer.Instance?.AddFilesAndPlay(eventArgs.CommandLine?.ToArray());
                });
            }
            catch (Exception exception)
            {
                _fileLogger.RecordError("Activate " + exception.Message, exception);
            }
        }

        private void UpdateSystemInfo()
        {
            _fileLogger.RecordEvent("UpdateSystemInfo()", null);
            Settings.Default.WMIProperties.UpdateSystemInfo();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _fileLogger.RecordError("ODUE - " + e.Exception?.Message, e.Exception);
            _analytics.RecordError("ODUE - " + e.Exception?.Message, e.Exception);
            // Marking the exception handled keeps the application running instead of terminating.
            e.Handled = true;
        }

        /// <summary>
        /// The data step runs on every launch; the settings upgrade and system-info refresh run
        /// only while UpgradeRequired is set.
        /// </summary>
        private void UpgradeApp()
        {
            this._fileLogger.RecordEvent("UpgradeApp()", null);
            UpgradeAppData();
            if (TempSettings.Default.UpgradeRequired)
            {
                UpgradeSettings();
                this.UpdateSystemInfo();
            }
        }

        private void UpgradeAppData()
        {
            this._fileLogger.RecordEvent("App.UpgradeAppData()", null);
            var dataBaseFile = "Boom3D.sqlite";
            // Rebuilds the database when an upgrade is pending or the SQLite file is absent from
            // the local app data "Boom 3D" folder.
            if (TempSettings.Default.UpgradeRequired ||
                !File.Exists(Path.Combine(App.LocalAppDataFolder, "Boom 3D", dataBaseFile)))
            {
                DataAccess.InitializeDatabase();
            }
        }

        private void UpgradeSettings()
        {
            _fileLogger.RecordEvent("UpgradeSettings()", null);
            try
            {
                // A failed upgrade is only logged, and the flags below are still reset, so the
                // upgrade is not retried next launch.
                TempSettings.Default.Upgrade();
            }
            catch (Exception e1)
            {
                _fileLogger.RecordError("UpgradeSettings() Exception", e1);
            }

            TempSettings.Default.UpgradeRequired = false;
            TempSettings.Default.IsDataSent = false;
            TempSettings.Default.Save();
        }

        protected override async void OnStartup(System.Windows.StartupEventArgs e)
        {
            // Called before Config is built, since Config reads Settings.Default.DeviceID.
            LibraryHelper.GetDeviceID();

            base.OnStartup(e);

            this._analytics.Config = new Config(
                LogConstant.AppKey, 
                StrAppVersion,
                Settings.Default.Vendor,
                Settings.Default.DeviceID
                );
            this._analytics.CreateAsync("");
            SplashScreen splashScreen = null;
            try
            {
                CommandLine.Parser.Default.ParseArguments<CmdOptions>(e.Args).WithParsed(M => CmdOptions = M);
                _fileLogger.RecordEvent("OnStartup()", e.Args);
                // A tray launch skips the splash screen.
                if (!CmdOptions.Tray)
                {
                    splashScreen = new SplashScreen("Assets/OnBoard/splash.png");
                    // Not auto-closed and kept topmost; it stays until closed after the main
                    // window step, or when startup fails.
                    splashScreen.Show(false, true);
                }

                GeographicRegion = new GeographicRegion();
                SystemCountryCode = GeographicRegion.CodeTwoLetter;
                _store = ServiceProvider.Get<IStore>();

                VendorProperties.Init();
                ServiceProvider.Get<RemoteConfigService>().Init(SystemCountryCode);

                LaunchDateTime = DateTime.Now;
                // Started here but awaited later, so building the main window overlaps store
                // initialisation.
                var r = _store.Init();
                if (!ToastNotificationManagerCompat.WasCurrentProcessToastActivated())
                {
                    _window = new Chrome();
                }
                splashScreen?.Close(TimeSpan.Zero);

                // Incremented on every launch; RateAndReview prompts only when this equals the
                // remote prompt count plus the launches a declined prompt put it off by.
                Settings.Default.AppSettings.RatingLaunchCount++;
                // The UI thread stays free while store initialisation finishes.
                var initState = await r;

                if (initState == StoreInitState.DateChanged &&
                    MessageBox.Show(LocStrings.SystemDateChangedMessageText, LocStrings.SystemDateChangedTitleText,
                        MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    // Shuts down only after the user dismisses the date-change message.
                    Current.Shutdown();
                }
                // The store prompt needs the main window's handle, so a toast launch skips it.
                else if (_window != null)
                {
                    RateAndReview();
                }
            }
            catch (Exception exception)
            {
                // Startup failures go to analytics, and the splash screen is closed so it does not
                // stay on top.
                _analytics.RecordError("OnStartup " + exception.Message, exception);
                splashScreen?.Close(TimeSpan.Zero);
            }

            // Runs even after a startup failure; file arguments are passed on only when a player
            // instance exists.
            BoomPlayer.Instance?.AddFilesAndPlay(e.Args?.ToArray());
        }

        private async void RateAndReview()
        {
            // Equality means the prompt appears on exactly one launch: with a remote count of 10
            // and a target of 0 it shows on launch 10, and after a cancel (target 15) on launch
            // 25.
            if (!Settings.Default.AppSettings.HasUserReviewed &&
                Settings.Default.AppSettings.RatingLaunchCount == RemoteConfigService.Properties.RateAndReviewPromptCount + Settings.Default.AppSettings.RatingLaunchCountTarget)
            {
                var storeContext = StoreContext.GetDefault();
                var hWnd = new WindowInteropHelper(_window).Handle;
                InitializeWithWindow.Initialize(storeContext, hWnd);
                var result = await storeContext.RequestRateAndReviewAppAsync();

                // Check the status of the result
                switch (result.Status)
                {
                    case StoreRateAndReviewStatus.Succeeded:
                        Settings.Default.AppSettings.HasUserReviewed = true;
                        // A completed review also triggers a purchase-state refresh from the
                        // store.
                        _store.GetPurchaseStateAsync();
                        break;

                    case StoreRateAndReviewStatus.CanceledByUser:
                        Settings.Default.AppSettings.RatingLaunchCountTarget += 15;
                        break;

                    case StoreRateAndReviewStatus.NetworkError:
                        Settings.Default.AppSettings.RatingLaunchCountTarget += 5;
                        break;

                    // The target stays the same, and the launch count only grows past it, so the
                    // prompt does not return unless the remote count changes.
                    case StoreRateAndReviewStatus.Error:
                    default:
                        Settings.Default.AppSettings.HasUserReviewed = false;
                        break;
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Logged before the logger is disposed, so the entry can still be written.
            this._fileLogger.RecordEvent("OnExit()", e.ApplicationExitCode);
            this._fileLogger.DisposeAsync();
            ServiceProvider.Dispose();
            this._analytics.DisposeAsync();
        }

        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // The session end is held while services are disposed, then released so the session
            // can close.
            e.Cancel = true;
            this._fileLogger.RecordEvent("App.OnSessionEnding()", e.ReasonSessionEnding);
            ServiceProvider.Dispose();
            e.Cancel = false;
        }
    }
}

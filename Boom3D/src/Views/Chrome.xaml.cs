/*
 * Main navigation window of the app and the hub for showing and hiding it. The constructor binds
 * the view model, sets right-to-left layout from the UI culture and wires the show-window hotkey.
 * It navigates to the welcome flow on first run or the main page otherwise, restores the saved
 * position and shows the window, hiding it again at once when started for the tray. It then hooks
 * the tray icon and toast activation. Closing only hides the window, so the tray's Exit is the
 * shown way to end the app.
 */
using Boom3D.Controls;
using Boom3D.Dialogs;
using Boom3D.Models;
using Boom3D.Pages;
using Boom3D.Utils;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace Boom3D.Views
{
    public partial class Chrome : NavigationWindow
    {
        internal static Chrome Instance;
        readonly ILogger fileLogger;
        readonly IAnalytics analytics;
        private static ChromeViewModel viewModel;
        internal TrayIconManager trayIconManager;
        /// <summary>
        /// Static, so one list is shared across the process; nothing in this class fills it.
        /// </summary>
        internal static ObservableCollection<Hotkey> HotkeyList = new ObservableCollection<Hotkey>();

        public Chrome()
        {
            // The view model is set as DataContext before InitializeComponent so XAML bindings
            // resolve against it from the start.
            viewModel = ServiceProvider.Get<ChromeViewModel>();
            DataContext = viewModel;
            InitializeComponent();
            FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;
            Instance = this;
            Closing += ChromeInstance_Closing;
            fileLogger = ServiceProvider.Get<ILogger>();
            analytics = ServiceProvider.Get<IAnalytics>();
            var hotkeyActor = ServiceProvider.Get<IHotkeyActor>();
            // Only the ShowWindow service is handled; other hotkey services are ignored here.
            hotkeyActor.Invoked += serviceName =>
            {
                switch (serviceName)
                {
                    case ServiceName.ShowWindow:
                        ShowMainWindow();
                        break;
                }
            };
            Navigating += OnNavigating;
            fileLogger.RecordEvent("MainWindow()");
            // On first run the onboarding welcome view is shown instead of the main page.
            if (!Settings.Default.IsFirstRun)
            {
                this.NavigationService.Navigate(new MainPage());
            }
            else
            {
                this.NavigationService.Navigate(new OnBoardViews.WelcomeView());
            }
            // Position is applied after the page has set the window's size, which the on-screen
            // check needs, and before the first Show so the window appears in place.
            SetWindowLocation();
            // In tray mode, Show followed by Hide still creates the window and its handle, so
            // OnSourceInitialized runs, while the user sees only the tray icon.
            if (!App.CmdOptions.Tray)
                Show();
            else
            {
                Show();
                Hide();
            }
            // Tray events are hooked after the first show. Exit shuts the app down, since closing
            // the window only hides it.
            trayIconManager = ServiceProvider.Get<TrayIconManager>();
            trayIconManager.MouseClick += ExtendedNotifyIcon_MouseClick;
            trayIconManager.HideClick += TrayIconManager_HideClick;
            trayIconManager.ShowClick += TrayIconManager_ShowClick;
            trayIconManager.ExitClick += TrayIconManager_ExitClick;

            Microsoft.Toolkit.Uwp.Notifications.ToastNotificationManagerCompat.OnActivated +=
                ToastNotificationManagerCompat_OnActivated;
        }

        private void TrayIconManager_ExitClick(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void TrayIconManager_ShowClick(object sender, EventArgs e)
        {
            this.ShowAndFocus();
        }

        private void TrayIconManager_HideClick(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Toast activation may arrive off the UI thread, so the handling runs synchronously
        /// through the window's dispatcher.
        /// </summary>
        private void ToastNotificationManagerCompat_OnActivated(Microsoft.Toolkit.Uwp.Notifications.ToastNotificationActivatedEventArgsCompat e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                fileLogger.RecordEvent("ToastNotificationManagerCompat_OnActivated()");
                BoomNotificationActivation.OnActivated(e);
            }));
        }

        private void SetWindowLocation()
        {
            // A saved position is restored only after the first run, and it is replaced by
            // centring when no screen overlaps it.
            if (!Settings.Default.IsFirstRun)
            {
                Left = Settings.Default.UI.Left;
                Top = Settings.Default.UI.Top;

                if (IsWindowOffScreen(this))
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            fileLogger.RecordEvent("SetWindowLocation()");
        }

        /// <summary>
        /// Keeps the settings' position in step with every move. No Save is called here, so the
        /// position is written whenever the settings are saved.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            Settings.Default.UI.Left = Left;
            Settings.Default.UI.Top = Top;
        }

        /// <summary>
        /// Returns true only when the window's rectangle touches no screen's bounds, and partial
        /// overlap counts as on screen. For example, an 800-wide window at Left -2000 spans -2000
        /// to -1200, which misses a single 1920x1080 screen at 0,0, so it is off screen.
        /// </summary>
        public static bool IsWindowOffScreen(Window window)
        {
            Rect windowRect = new(window.Left, window.Top, window.Width, window.Height);

            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                Rect screenRect = new(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
                if (screenRect.IntersectsWith(windowRect)) return false;
            }

            return true;
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // A refresh navigation is cancelled so the current page is not reloaded.
            if (e.NavigationMode == NavigationMode.Refresh)
            {
                e.Cancel = true;
            }
        }

        private void ChromeInstance_Closing(object? sender, CancelEventArgs e)
        {
            // Closing is always cancelled; the window is hidden and the app keeps running in the
            // tray.
            e.Cancel = true;
            Hide();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            fileLogger.RecordEvent("OnSourceInitialized()");
            // After the first run, a driver other than the bundled one is offered for update once
            // start-up has finished (queued, so the splash screen has closed by then).
            if (!Settings.Default.IsFirstRun && ServiceProvider.Get<DriverManager>().CheckUpdate())
                Dispatcher.BeginInvoke(new Action(() => new DriverWindow(DriverAction.Install).ShowDialog()));
        }

        void Chrome_Activated(object sender, EventArgs e)
        {
            // Making the window topmost for the Show brings it above other windows, and resetting
            // Topmost afterwards stops it from staying on top.
            if (!IsVisible)
            {
                Topmost = true;
                Show();
                Topmost = false;
            }
        }

        /// <summary>
        /// Brings the window forward both through WPF and through Win32 on the window handle. Any
        /// exception is logged and swallowed, so callers such as the hotkey handler are not
        /// interrupted.
        /// </summary>
        internal void ShowMainWindow()
        {
            try
            {
                this.ShowAndFocus();
                IntPtr windowHandle = new WindowInteropHelper(Chrome.Instance).Handle;
                NativeMethods.ShowWindow(windowHandle, 1); // 1: WindowVisible
                NativeMethods.SetForegroundWindow(windowHandle);
            }
            catch (Exception ex)
            {
                fileLogger.RecordError("ShowMainWindow()", ex);
            }
        }

        void ExtendedNotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button shows the window. The recorded visibility is read after
            // ShowAndFocus has run.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.ShowAndFocus();
                Dictionary<string, object> dic = new Dictionary<string, object>()
                {
                    [LogConstant.MainWindowVisibility] = IsVisible
                };
                analytics.RecordEvent(LogConstant.Tray_Left_Click, dic);
            }
        }
    }
}

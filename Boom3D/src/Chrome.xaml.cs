/*
 * Runs the main window, which also lives in the system tray. The constructor binds a new view
 * model, stores the window and its frame in static fields, opens either the onboarding view or
 * MainPage, and sets up a tray icon whose menu can quit, hide or show the window. Closing the
 * window only hides it, so the tray menu, a left click on the icon or a global hotkey can bring it
 * back. After the native handle exists, hotkeys are registered and each id is mapped to a toggle
 * action. When the update download finishes, the installer is launched and the app quits.
 */
using Boom3D.Core;
using Boom3D.Helpers;
using Boom3D.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Boom3D
{
    public partial class Chrome : Window, IDisposable
    {
        /// <summary>
        /// Set in the constructor. The static helpers and every action returned by GetActionById go
        /// through it, so they only work after a Chrome has been built.
        /// </summary>
        internal static Chrome Instance = null;
        /// <summary>
        /// The main frame that Navigate, GoBack and RemoveBackStack operate on.
        /// </summary>
        internal static Frame FrameInstance = null;
        private static ChromeViewModel ChromeViewModelInstance = null;
        /// <summary>
        /// Created in OnSourceInitialized and disposed in OnClosed. AssignHotkeys and RemoveHotkeys
        /// need it to be non-null.
        /// </summary>
        internal static GlobalHotkeys _globalHotkeys = null;
        /// <summary>
        /// AssignHotkeys replaces this with the hotkey view model's collection and RemoveHotkeys
        /// clears it, so it holds the entries that were last registered.
        /// </summary>
        internal static System.Collections.ObjectModel.ObservableCollection<HotkeyModel> HotkeyList =
            new System.Collections.ObjectModel.ObservableCollection<HotkeyModel>();
        /// <summary>
        /// The completion handler treats any finished download on this client as the installer at
        /// App.UpdateLocation.
        /// </summary>
        internal static WebClient DownloadClient;
        internal ExtendedNotifyIcon extendedNotifyIcon;
        System.Windows.Forms.ContextMenu ContextMenuInstance;
        System.Windows.Forms.MenuItem QuitMenuItem;
        System.Windows.Forms.MenuItem HideMenuItem;
        System.Windows.Forms.MenuItem ShowMenuItem;

        public Chrome()
        {
            // The view model is made the DataContext before InitializeComponent, so bindings
            // created from the XAML find it straight away.
            ChromeViewModelInstance = new ChromeViewModel();
            DataContext = ChromeViewModelInstance;
            InitializeComponent();
            Instance = this;
            // This must come before FirstRun, because FirstRun navigates through the static
            // Navigate helper, which uses FrameInstance.
            FrameInstance = this.MainFrame;
            if (Boom3D.Core.Properties.Settings.Default.IsFirstRun)
            {
                FirstRun();
            }
            else
            {
                MainFrame.Content = new MainPage();
            }

            ContextMenuInstance = new System.Windows.Forms.ContextMenu();
            QuitMenuItem = new System.Windows.Forms.MenuItem
                (Boom3D.Core.Properties.BoomResources.QuitText, new System.EventHandler(ExitMenuItem_Click));
            HideMenuItem = new System.Windows.Forms.MenuItem
                (Boom3D.Core.Properties.BoomResources.HideText, new System.EventHandler(HideMenuItem_Click));
            ShowMenuItem = new System.Windows.Forms.MenuItem
                (Boom3D.Core.Properties.BoomResources.ShowText, new System.EventHandler(ShowMenuItem_Click));
            extendedNotifyIcon = new ExtendedNotifyIcon();
            DownloadClient = new WebClient();
            SetNotifyIcon();
            extendedNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(ExtendedNotifyIcon_MouseClick);
            DownloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadClient_DownloadFileCompleted);
            Activated += new EventHandler(Chrome_Activated);
            Loaded += new RoutedEventHandler(Chrome_Loaded);
            // The tray menu lists its items in the order Quit, Hide, Show.
            ContextMenuInstance.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { QuitMenuItem, HideMenuItem, ShowMenuItem });
            extendedNotifyIcon.TargetNotifyIcon.ContextMenu = ContextMenuInstance;
            // The icon is made visible last, so it appears with its image and context menu already
            // attached.
            extendedNotifyIcon.TargetNotifyIcon.Visible = true;
        }

        private void Chrome_Loaded(object sender, RoutedEventArgs e)
        {
            // When launched at startup the window stays minimized instead of coming to the front.
            if(Program.LaunchedViaStartup)
            {
                WindowState = WindowState.Minimized;
            }
            else
            {
                Show();
            }
        }

        private void ShowMenuItem_Click(object sender, EventArgs e)
        {
            Show();
            // Show on its own does not restore a minimized window or bring it forward.
            // ShowMainWindow does both.
            ShowMainWindow();
        }

        private void DownloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled or failed download stops here without running the installer. Only a
            // failure, not a cancellation, shows the error message in a dialog.
            if(e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                {
                    DialogBox dialogBox = new DialogBox(e.Error.Message, DialogBoxButtons.Primary, "", "Ok", "Cancel", "Close");
                    dialogBox.ShowDialog();
                }
                DownloadClient.CancelAsync();
                return;
            }

            if(!e.Cancelled)
            {
                Process process = new Process();
                process.StartInfo.FileName = "msiexec";
                // The /i switch installs the package. The path is wrapped in quotes so msiexec
                // receives it as one argument even if it contains spaces.
                process.StartInfo.Arguments = "/i \"" + App.UpdateLocation + "\"";
                process.Start();
                // The app quits right after starting msiexec. Process.Start does not wait for the
                // installer to finish.
                ChromeViewModelInstance.QuitCommand?.Execute(this);
            }
        }

        private void HideMenuItem_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            ChromeViewModelInstance.QuitCommand.Execute(this);
        }

        private void ChromeInstance_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive and hides it instead, so Instance
            // and the hotkey actions that point at it stay valid.
            e.Cancel = true;
            Hide();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // This runs after base.OnSourceInitialized, the first point at which the window has a
            // native handle for GlobalHotkeys to use. The update check is skipped on first run.
            _globalHotkeys = new GlobalHotkeys(this);
            if (Boom3D.Core.Properties.Settings.Default.IsHotkeyEnabled)
            {
                AssignHotkeys();
            }
            if (!Boom3D.Core.Properties.Settings.Default.IsFirstRun)
            {
                ChromeViewModelInstance.CheckUpdate();
            }
        }

        /// <summary>
        /// This runs as async void. After GetDeviceID, the install and launch reports are sent only
        /// while IsDataSent is false and internet is available. IsDataSent is set only when Launch
        /// returns a non-null result, so a failed report is tried again the next time this runs.
        /// </summary>
        protected override async void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            LibraryHelper.GetDeviceID();
            if (!Boom3D.Core.Properties.Settings.Default.IsDataSent && Core.LibraryHelper.IsInternetAvailable())
            {

                Track.CompleteInstall();

                if (await Track.Launch() != null)
                {
                    Boom3D.Core.Properties.Settings.Default.IsDataSent = true;
                }
            }
        }

        private void Chrome_Activated(object sender, EventArgs e)
        {
            // When activated while hidden, the window is made Topmost just long enough to show on
            // top, then reset so it does not stay above other windows.
            if (!IsVisible)
            {
                Topmost = true;
                Show();
                Topmost = false;
            }
        }

        /// <summary>
        /// Builds a fresh HotkeyViewModel and registers a copy of each of its hotkeys, with the
        /// action that GetActionById maps the id to. An id with no mapping gets a null action.
        /// </summary>
        internal static void AssignHotkeys()
        {
            HotkeyViewModel hotkeyVM = new HotkeyViewModel();
            HotkeyList = hotkeyVM.Items;
            foreach (HotkeyModel hotkey in HotkeyList)
            {
                _globalHotkeys.Add(new HotkeyModel(hotkey.Id, hotkey.Modifiers, hotkey.Key, GetActionById(hotkey.Id)));
            }
        }
        /// <summary>
        /// Unregisters each hotkey using a new model with the same id, modifiers and key, then
        /// empties the list.
        /// </summary>
        internal static void RemoveHotkeys()
        {
            foreach (HotkeyModel hotkey in HotkeyList)
            {
                _globalHotkeys.Remove(new HotkeyModel(hotkey.Id, hotkey.Modifiers, hotkey.Key, GetActionById(hotkey.Id)));
            }
            HotkeyList.Clear();
        }
        /// <summary>
        /// Ids 9000 to 9004 map to show window, audio toggle, surround toggle, equalizer toggle and
        /// preset cycling, all bound to Instance. Any other id returns null.
        /// </summary>
        public static Action GetActionById(int id)
        {
            switch (id)
            {
                case 9000:
                    return new Action(Instance.ShowMainWindow);
                case 9001:
                    return new Action(Instance.BoomAudioToggle);
                case 9002:
                    return new Action(Instance.BoomSurroundToggle);
                case 9003:
                    return new Action(Instance.BoomEqualizerToggle);
                case 9004:
                    return new Action(Instance.SwitchEQPreset);
                default:
                    return null;
            }
        
        }

        private void ShowMainWindow()
        {
            // Restores the window from minimized first, then shows it, activates it and calls
            // SetForegroundWindow on the native handle to bring it to the front.
            WindowState = WindowState.Normal;
            Show();
            Activate();
            var myWindow = new WindowInteropHelper(this);
            NativeMethods.SetForegroundWindow(myWindow.Handle);
        }

        private void BoomAudioToggle()
        {
            // Does nothing once IsExpired is true. The indicator gets 9001, the same id this
            // action has in GetActionById.
            if (!ChromeViewModelInstance.IsExpired)
            {
                MainPage.MainPageVM.IsBoomAudioOn = !MainPage.MainPageVM.IsBoomAudioOn;
                new HotkeyIndicator(9001);
            }
        }

        private void BoomSurroundToggle()
        {
            // Needs Boom audio on and a non-expired account. Unlike the equalizer and preset
            // actions, HasJoined does not get around expiry here.
            if (Boom3D.Core.Properties.Settings.Default.IsBoomAudioOn && !ChromeViewModelInstance.IsExpired)
            {
                Boom3D.Core.Properties.Settings.Default.Is3DSurroundOn = !Boom3D.Core.Properties.Settings.Default.Is3DSurroundOn;
                new HotkeyIndicator(9002);
            }
        }

        private void BoomEqualizerToggle()
        {
            if (Boom3D.Core.Properties.Settings.Default.IsBoomAudioOn)
            {
                // An expired account can still use this if HasJoined is true.
                if (ChromeViewModelInstance.IsExpired && !ChromeViewModelInstance.HasJoined)
                    return;
                Boom3D.Core.Properties.Settings.Default.IsEqualizerOn = !Boom3D.Core.Properties.Settings.Default.IsEqualizerOn;
                // The indicator is shown only when the selected preset is not index 0.
                if (Boom3D.Core.Properties.Settings.Default.EqualizerSelectedIndex != 0)
                {
                    new HotkeyIndicator(9003);
                }
            }
        }

        private void SwitchEQPreset()
        {
            if (Boom3D.Core.Properties.Settings.Default.IsBoomAudioOn)
            {
                if (ChromeViewModelInstance.IsExpired && !ChromeViewModelInstance.HasJoined)
                    return;
                // Does nothing if MainPage or its equalizer dropdown does not exist yet.
                if (Views.MainPage.Instance != null)
                {
                    if (Views.MainPage.Instance.EqualizerDropDown == null)
                        return;
                    Views.MainPage.Instance.EqualizerDropDown.SelectionChanged += Views.MainPage.Instance.DropDownObject_SelectionChanged;
                    // Steps forward through the list and wraps to 1, not 0. With 5 items, index 2
                    // becomes 3, index 4 wraps to 1, and index 0 becomes 1.
                    if (Boom3D.Core.Properties.Settings.Default.EqualizerSelectedIndex <
                        Views.MainPage.Instance.EqualizerDropDown.EQList.Items.Count - 1)
                    {
                        Boom3D.Core.Properties.Settings.Default.EqualizerSelectedIndex++;
                    }
                    else
                    {
                        Boom3D.Core.Properties.Settings.Default.EqualizerSelectedIndex = 1;
                    }
                    // Passes the new preset index rather than a hotkey id.
                    new HotkeyIndicator(Boom3D.Core.Properties.Settings.Default.EqualizerSelectedIndex);
                }
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The null check covers a close that happens before OnSourceInitialized has created
            // the hotkeys.
            if (_globalHotkeys != null)
            {
                _globalHotkeys.Dispose();
            }
        }

        private void SetNotifyIcon()
        {
            // The pack URI reads boom.ico from the resources compiled into the application.
            System.Uri iconUri = new Uri("pack://application:,,,/Assets/boom.ico");
            System.IO.Stream iconStream = Application.GetResourceStream(iconUri).Stream;
            extendedNotifyIcon.TargetNotifyIcon.Icon = new System.Drawing.Icon(iconStream) { };
        }

        private void ExtendedNotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Only a left click acts. It restores the window only when it is hidden or
                // minimized.
                if (!IsVisible || WindowState == WindowState.Minimized)
                {
                    Show();
                    ShowMainWindow();
                }
                // The visibility recorded here is read after any restore above.
                Dictionary<string, object> props = new Dictionary<string, object>()
                {
                    { Analytics.MainWindowVisibility, IsVisible }
                };
                Analytics.Instance.RecordEvent(Analytics.Tray_Left_Click, props);
            }
        }
        public void Dispose()
        {
            // Disposes only the tray icon. The hotkeys are disposed in OnClosed.
            extendedNotifyIcon.Dispose();
            GC.SuppressFinalize(this);
        }

        private static void FirstRun()
        {
            // On first run this opens the welcome onboarding view and creates a startup-folder
            // shortcut. The constructor does not load MainPage in this case.
            Navigate("/Views/OnBoardViews/WelcomeView.xaml", System.UriKind.RelativeOrAbsolute);
            SettingsView.CreateStartupFolderShortcut();
        }

        public static void DragMoveWindow()
        {
            // WPF's DragMove only works while the left mouse button is held down and throws
            // InvalidOperationException otherwise.
            Instance.DragMove();
        }

        internal static void RemoveBackStack()
        {
            // Removes only the newest back-stack entry, and only when one exists.
            if (FrameInstance.CanGoBack)
            {
                FrameInstance.RemoveBackEntry();
            }
        }

        internal static void Navigate(string url, System.UriKind uriKind = System.UriKind.RelativeOrAbsolute, object extraData = null)
        {
            // Builds a Uri of the given kind (relative or absolute by default) and passes
            // extraData on to the frame's navigation.
            FrameInstance.Navigate(new System.Uri(url, uriKind), extraData);
        }

        internal static void GoBack()
        {
            if(FrameInstance.CanGoBack)
            {
                FrameInstance.GoBack();
            }
        }
    }
}

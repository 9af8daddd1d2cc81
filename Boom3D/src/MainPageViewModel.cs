/*
 * Acts as the view model behind the main window. It ties license state, the output device's
 * volume, effect and equalizer state, driver installation and the MassiveAPI opt-in flow to
 * commands and properties that the view binds to. The constructor wires everything together: it
 * creates the commands, subscribes to mute, volume, license, user and MassiveAPI changes, may
 * install the driver, and schedules a delayed trial prompt. Init must hand over the MainPage
 * before any command that calls into the page runs. Settings.Default holds most of the persisted
 * state that both reads and writes here go through, and Dispose saves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using AudioEngine.Audio;
using AudioEngine.Extensions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using FNavigation = Foundation.UWP.Navigation;
using AudioEngine;
using Boom3D.Controls;
using Boom3D.Helpers;
using Boom3D.Views;
using Foundation.Core;
using Logger;
using Logger.Analytics;
using Windows.Graphics.Display;
using Boom3D.Views.OnBoardViews;
using Loc;
using Windows.Media.Playback;
using Windows.Media.Core;
using Boom3D.MassiveSDK;

namespace Boom3D
{
    /// <summary>
    /// A single view model that also exposes itself through the static Instance field, so other
    /// code can reach it without holding a reference.
    /// </summary>
    public class MainPageViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Set only by Init. Until then, any command that reaches into the page (equalizer
        /// commands, the surround hint, showing the profile browser) would use a null reference.
        /// </summary>
        private MainPage mainPage;
        /// <summary>
        /// Assigned at the start of the constructor, so the most recently constructed instance is
        /// the one other code sees.
        /// </summary>
        public static MainPageViewModel Instance;
        /// <summary>
        /// Backs the bindable UserViewModel property. The constructor stores the same object in
        /// _userViewModel as well.
        /// </summary>
        private UserViewModel _UserViewModel;
        public UserViewModel UserViewModel
        {
            get {
                return _UserViewModel;
            }
            private set {
                if (Equals(_UserViewModel, value))
                    return;
                _UserViewModel = value;
                RaisePropertyChanged("UserViewModel");
            }
        }

        /// <summary>
        /// Cleared while ChangeVolume starts the feedback sound and set back right after.
        /// ChangeVolume only plays when this is true.
        /// </summary>
        bool IsSound = true;
        /// <summary>
        /// Plays the short volume-level clip created in the constructor. Its device is refreshed
        /// before each playback so it follows the selected output.
        /// </summary>
        MediaPlayer _feedbackPlayer;

        /// <summary>
        /// Shows the modal prompts used for unsaved presets, trial offers, upgrade prompts and the
        /// MassiveAPI consent dialog. The returned DialogBoxResult decides the follow-up action.
        /// </summary>
        private readonly IDialogService _dialogService;
        private readonly MassiveManager _massiveManager;
        private readonly UserViewModel _userViewModel;
        private readonly TimerManager _timerManager;

        #region Command Properties
        /// <summary>
        /// Every command property in this region follows the same pattern: an equality check
        /// suppresses redundant change notifications, and the value is assigned once in
        /// InitCommands.
        /// </summary>
        private ICommand _BoomCommand;
        public ICommand BoomCommand
        {
            get => _BoomCommand;
            private set {
                if (Equals(_BoomCommand, value))
                    return;
                _BoomCommand = value;
                RaisePropertyChanged("BoomCommand");
            }
        }

        private ICommand _LoginProfileCommand;

        public ICommand LoginProfileCommand
        {
            get => _LoginProfileCommand;
            private set {
                if (Equals(_LoginProfileCommand, value))
                    return;
                _LoginProfileCommand = value;
                RaisePropertyChanged("LoginProfileCommand");
            }
        }

        private ICommand _JoinPlaceholderCommand;
        public ICommand JoinPlaceholderCommand
        {
            get => _JoinPlaceholderCommand;
            private set {
                if (Equals(_JoinPlaceholderCommand, value))
                    return;
                _JoinPlaceholderCommand = value;
                RaisePropertyChanged("JoinPlaceholderCommand");
            }
        }

        private ICommand _TandCCommand;
        public ICommand TandCCommand
        {
            get => _TandCCommand;
            private set {
                if (Equals(_TandCCommand, value))
                    return;
                _TandCCommand = value;
                RaisePropertyChanged("TandCCommand");
            }
        }
        private ICommand _SurroundScreenCommand;
        public ICommand SurroundScreenCommand
        {
            get => _SurroundScreenCommand;
            private set {
                if (Equals(_SurroundScreenCommand, value))
                    return;
                _SurroundScreenCommand = value;
                RaisePropertyChanged("SurroundScreenCommand");
            }
        }

        private ICommand _MoreMenuToggleCommand;
        public ICommand MoreMenuToggleCommand
        {
            get => _MoreMenuToggleCommand;
            private set {
                if (Equals(_MoreMenuToggleCommand, value))
                    return;
                _MoreMenuToggleCommand = value;
                RaisePropertyChanged("MoreMenuToggleCommand");
            }
        }

        private ICommand _PlaybackDeviceToggleCommand;
        public ICommand PlaybackDeviceToggleCommand
        {
            get => _PlaybackDeviceToggleCommand;
            private set {
                if (Equals(_PlaybackDeviceToggleCommand, value))
                    return;
                _PlaybackDeviceToggleCommand = value;
                RaisePropertyChanged("PlaybackDeviceToggleCommand");
            }
        }

        private ICommand _ToggleIsAdvancedCommand;
        public ICommand ToggleIsAdvancedCommand
        {
            get => _ToggleIsAdvancedCommand;
            private set {
                if (Equals(_ToggleIsAdvancedCommand, value))
                    return;
                _ToggleIsAdvancedCommand = value;
                RaisePropertyChanged("ToggleIsAdvancedCommand");
            }
        }

        private ICommand _ToggleEqualizerCommand;
        public ICommand ToggleEqualizerCommand
        {
            get => _ToggleEqualizerCommand;
            private set {
                if (Equals(_ToggleEqualizerCommand, value))
                    return;
                _ToggleEqualizerCommand = value;
                RaisePropertyChanged("ToggleEqualizerCommand");
            }
        }

        private ICommand _EqualizerValueChangedCommand;
        public ICommand EqualizerValueChangedCommand
        {
            get => _EqualizerValueChangedCommand;
            private set {
                if (Equals(_EqualizerValueChangedCommand, value))
                    return;
                _EqualizerValueChangedCommand = value;
                RaisePropertyChanged("EqualizerValueChangedCommand");
            }
        }

        private ICommand _EqualizerDBPopupCommand;
        public ICommand EqualizerDBPopupCommand
        {
            get => _EqualizerDBPopupCommand;
            private set {
                if (Equals(_EqualizerDBPopupCommand, value))
                    return;
                _EqualizerDBPopupCommand = value;
                RaisePropertyChanged("EqualizerDBPopupCommand");
            }
        }

        private ICommand _SliderKnobMouseOverCommand;
        public ICommand SliderKnobMouseOverCommand
        {
            get => _SliderKnobMouseOverCommand;
            private set {
                if (Equals(_SliderKnobMouseOverCommand, value))
                    return;
                _SliderKnobMouseOverCommand = value;
                RaisePropertyChanged("SliderKnobMouseOverCommand");
            }
        }

        private ICommand _EqualizerConfirmCommand;
        public ICommand EqualizerConfirmCommand
        {
            get => _EqualizerConfirmCommand;
            private set {
                if (Equals(_EqualizerConfirmCommand, value))
                    return;
                _EqualizerConfirmCommand = value;
                RaisePropertyChanged("EqualizerConfirmCommand");
            }
        }

        private ICommand _EqualizerItemCommand;
        public ICommand EqualizerItemCommand
        {
            get => _EqualizerItemCommand;
            private set {
                if (Equals(_EqualizerItemCommand, value))
                    return;
                _EqualizerItemCommand = value;
                RaisePropertyChanged("EqualizerItemCommand");
            }
        }

        private ICommand _EqualizerCancelCommand;
        public ICommand EqualizerCancelCommand
        {
            get => _EqualizerCancelCommand;
            set {
                if (Equals(_EqualizerCancelCommand, value))
                    return;
                _EqualizerCancelCommand = value;
                RaisePropertyChanged("EqualizerCancelCommand");
            }
        }

        private ICommand _EqualizerItemsUpdatedCommand;
        public ICommand EqualizerItemsUpdatedCommand
        {
            get => _EqualizerItemsUpdatedCommand;
            private set {
                if (Equals(_EqualizerItemsUpdatedCommand, value))
                    return;
                _EqualizerItemsUpdatedCommand = value;
                RaisePropertyChanged("EqualizerItemsUpdatedCommand");
            }
        }

        private ICommand _AboutCommand;
        public ICommand AboutCommand
        {
            get => _AboutCommand;
            private set {
                if (Equals(_AboutCommand, value))
                    return;
                _AboutCommand = value;
                RaisePropertyChanged("AboutCommand");
            }
        }

        private ICommand _SettingsCommand;
        public ICommand SettingsCommand
        {
            get => _SettingsCommand;
            private set {
                if (Equals(_SettingsCommand, value))
                    return;
                _SettingsCommand = value;
                RaisePropertyChanged("SettingsCommand");
            }
        }

        private ICommand _HelpCommand;
        public ICommand HelpCommand
        {
            get => _HelpCommand;
            private set {
                if (Equals(_HelpCommand, value))
                    return;
                _HelpCommand = value;
                RaisePropertyChanged("HelpCommand");
            }
        }

        private ICommand _HideMainPageCommand;
        public ICommand HideMainPageCommand
        {
            get => _HideMainPageCommand;
            private set {
                if (Equals(_HideMainPageCommand, value))
                    return;
                _HideMainPageCommand = value;
                RaisePropertyChanged("HideMainPageCommand");
            }
        }
        private ICommand _HideBrowserCommand;
        public ICommand HideBrowserCommand
        {
            get => _HideBrowserCommand;
            private set {
                if (Equals(_HideBrowserCommand, value))
                    return;
                _HideBrowserCommand = value;
                RaisePropertyChanged("HideBrowserCommand");
            }
        }

        private ICommand _InstallDriverCommand;
        public ICommand InstallDriverCommand
        {
            get => _InstallDriverCommand;
            private set {
                if (Equals(_InstallDriverCommand, value))
                    return;
                _InstallDriverCommand = value;
                RaisePropertyChanged("InstallDriverCommand");
            }
        }
        private ICommand _WatchIntroCommand;
        public ICommand WatchIntroCommand
        {
            get => _WatchIntroCommand;
            private set {
                if (Equals(_WatchIntroCommand, value))
                    return;
                _WatchIntroCommand = value;
                RaisePropertyChanged("WatchIntroCommand");
            }
        }

        private ICommand _HideDriverInstCompleteCommand;
        public ICommand HideDriverInstCompleteCommand
        {
            get => _HideDriverInstCompleteCommand;
            private set {
                if (Equals(_HideDriverInstCompleteCommand, value))
                    return;
                _HideDriverInstCompleteCommand = value;
                RaisePropertyChanged("HideDriverInstCompleteCommand");
            }
        }

        private ICommand _DownloadDriverCommand;
        public ICommand DownloadDriverCommand
        {
            get => _DownloadDriverCommand;
            set {
                if (Equals(_DownloadDriverCommand, value))
                    return;
                _DownloadDriverCommand = value;
                RaisePropertyChanged("DownloadDriverCommand");
            }
        }
        #endregion

        /// <summary>
        /// Bound to the opt-in switch. OptInMassive flips between showing the consent dialog and
        /// opting out, depending on the stored opt-in flag.
        /// </summary>
        private ICommand _OptInMassiveCommand;

        public ICommand OptInMassiveCommand
        {
            get => _OptInMassiveCommand;
            private set {
                if (Equals(_OptInMassiveCommand, value)) {
                    return;
                }
                _OptInMassiveCommand = value;
                RaisePropertyChanged("OptInMassiveCommand");
            }
        }

        /// <summary>
        /// Taken from the user view model in the constructor. The trial messages, upgrade prompts
        /// and effect gating below all read from it.
        /// </summary>
        public LicenseInfo LicenseInfo { get; }

        /// <summary>
        /// Becomes true from SurroundScreen, but only when the onboarding setting still allows the
        /// surround-screen hint.
        /// </summary>
        private bool _IsSurroundScreenHitVisible;
        public bool IsSurroundScreenHitVisible
        {
            get => _IsSurroundScreenHitVisible;
            set {
                if (_IsSurroundScreenHitVisible == value) {
                    return;
                }
                _IsSurroundScreenHitVisible = value;
                RaisePropertyChanged("IsSurroundScreenHitVisible");
            }
        }


        #region Private Fields
        /// <summary>
        /// Source of truth for SystemVolume. Its VolumeChanged event makes the binding re-read the
        /// volume when it changes outside this view model.
        /// </summary>
        private AudioDeviceManager _deviceManager;

        #endregion Private Fields


        /// <summary>
        /// Builds the remaining-days text from TrialDays, showing one day fewer than the stored
        /// count. For example, TrialDays 5 gives "4 " plus DaysRemainingText filled with the plural
        /// word, while TrialDays 2 gives "1 " with the singular word, because only counts above 2
        /// pick DaysText.
        /// </summary>
        public string TrialDayMessage
        {
            get {
                // A count of exactly 1 is the last day and gets the expiring-today text instead of
                // a number.
                if (LicenseInfo.TrialDays != 1) {
                    // The zero check keeps the display at 0 rather than -1 when TrialDays is
                    // already 0.
                    var daysLeft = Convert.ToString(Convert.ToInt32(LicenseInfo.TrialDays == 0 ? 0 : LicenseInfo.TrialDays - 1));
                    return daysLeft + " " + string.Format(LocStrings.DaysRemainingText, (Convert.ToInt32(LicenseInfo.TrialDays) > 2 ? LocStrings.DaysText : LocStrings.DayText));
                }
                return LocStrings.ExpiringTodayText;
            }
        }

        /// <summary>
        /// The sign-up text shows a base of 30 minus DaysUsed, or 31 on the first run. For example,
        /// DaysUsed 3 gives 27 normally and 28 on the first run.
        /// </summary>
        public string FirstScreenMessage {
            get {
                var daysLeft = 30;
                if (Settings.Default.IsFirstRun)
                {
                    daysLeft = 31; 
                }
                return string.Format(LocStrings.SignUpMessageText, daysLeft - LicenseInfo.DaysUsed);
            }
        }

        /// <summary>
        /// Injected through the constructor. ChangeVolume reads SelectedAudioDevice from it to
        /// route the feedback sound.
        /// </summary>
        public DevicesViewModel DevicesViewModel { get; }

        public AudioEffectViewModel AudioEffectViewModel { get; }

        public Settings Settings { get; }

        /// <summary>
        /// Starts collapsed, and no code here changes it apart from the public setter.
        /// </summary>
        private Visibility _MassiveSettingsPanelVisibility = Visibility.Collapsed;

        public Visibility MassiveSettingsPanelVisibility
        {
            get {
                return _MassiveSettingsPanelVisibility;
            }
            set {
                if (_MassiveSettingsPanelVisibility != value) {
                    _MassiveSettingsPanelVisibility = value;
                    RaisePropertyChanged();
                }
            }
        }



        /// <summary>
        /// Backs IsBrowserPanelVisible, which ShowProfile's browser and the HideBrowser command
        /// toggle.
        /// </summary>
        private bool _isBrowserPanelVisible;
        public bool IsBrowserPanelVisible
        {
            get {
                return _isBrowserPanelVisible;
            }
            set {
                if (_isBrowserPanelVisible != value) {
                    _isBrowserPanelVisible = value;
                    RaisePropertyChanged();
                    // ShowProfile turns the progress indicator on before loading the browser. Any
                    // change in browser visibility clears it, so the spinner cannot outlive the
                    // panel.
                    _userViewModel.IsProgressVisible = false;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the volume
        /// </summary>
        public int SystemVolume
        {
            // Read live from the device manager on every access, converted to the integer scale
            // with ToPercent, so there is no cached copy to drift.
            get {
                return _deviceManager.Volume.ToPercent();
            }
            set {
                // Compares against the device's current value, so a binding that echoes the same
                // number does not write to the device or replay the feedback sound.
                if (SystemVolume == value) {
                    return;
                }
                // The order matters: the device volume is written first, then the feedback sound
                // plays, then change notifications go out for the volume, its icon and the
                // analytics details.
                _deviceManager.Volume = value.ToFraction();
                ChangeVolume((float)value);
                RaisePropertyChanged("SystemVolume");
                RaisePropertyChanged("VolumeButtonImage");
                RaisePropertyChanged("EffectDetails");
            }
        }

        /// <summary>
        /// Plays the feedback clip from the start on the currently selected device, but only when
        /// the audio-feedback setting is on and IsSound is set. The value argument is not used for
        /// playback.
        /// </summary>
        private void ChangeVolume(float value)
        {
            if (IsSound)
            {
                if (Settings.Default.IsAudioFeedbackOn)
                {
                    IsSound = false;
                    _feedbackPlayer.AudioDevice = DevicesViewModel.SelectedAudioDevice; 
                    // Rewinding before Play makes every volume step replay the whole clip instead
                    // of resuming it partway.
                    _feedbackPlayer.Position = TimeSpan.Zero;
                    _feedbackPlayer.Play();
                    IsSound = true;
                }
            }
        }

        /// <summary>
        /// Picks the speaker icon from the current volume. When muted it passes -1, which lets
        /// LibraryHelper choose a separate image for the mute state.
        /// </summary>
        public string VolumeButtonImage
        {
            get {
                if(!AudioEffectController.IsMute) {
                    return LibraryHelper.GetVolumeImageByValue(SystemVolume);
                }
                return LibraryHelper.GetVolumeImageByValue(-1);
            }
        }

        private bool _isMoreMenuOpen;
        public bool IsMoreMenuOpen
        {
            get => _isMoreMenuOpen;
            set {
                if (_isMoreMenuOpen == value)
                    return;
                _isMoreMenuOpen = value;
                RaisePropertyChanged("IsMoreMenuOpen");
            }
        }

        /// <summary>
        /// Opened by PlaybackDeviceToggle. Nothing here closes it; the bound popup can write false
        /// back through the public setter.
        /// </summary>
        private bool _isPlaybackDevicePopupOpen;
        public bool IsPlaybackDevicePopupOpen
        {
            get => _isPlaybackDevicePopupOpen;
            set {
                if (_isPlaybackDevicePopupOpen == value)
                    return;
                _isPlaybackDevicePopupOpen = value;
                RaisePropertyChanged("IsPlaybackDevicePopupOpen");
            }
        }

        /// <summary>
        /// Mirrors _massiveManager.DownloadProgress. It is assigned once in the constructor from an
        /// observed property, not updated directly.
        /// </summary>
        private ReadOnlyReactivePropertySlim<int> _massiveDownloadProgress;
        public ReadOnlyReactivePropertySlim<int> MassiveDownloadProgress
        {
            get => _massiveDownloadProgress;
            set {
                // The comparison is against the current wrapper object, not the progress number,
                // so it only guards against assigning the same wrapper again.
                if (Equals(MassiveDownloadProgress, value)) {
                    return;
                }
                _massiveDownloadProgress = value;
                RaisePropertyChanged("MassiveDownloadProgress");
            }
        }

        /// <summary>
        /// Mirrors _massiveManager.IsDownloading. It is created in the constructor with false as
        /// the starting value.
        /// </summary>
        private ReadOnlyReactivePropertySlim<bool> _IsMassiveDownloading;
        public ReadOnlyReactivePropertySlim<bool> IsMassiveDownloading
        {
            get => _IsMassiveDownloading;
            set {
                if (Equals(IsMassiveDownloading, value)) {
                    return;
                }
                _IsMassiveDownloading = value;
                RaisePropertyChanged("IsMassiveDownloading");
            }
        }

        /// <summary>
        /// Driven only by the MassiveAPI.Initializing event through MassiveAPI_Initializing. It has
        /// a private setter.
        /// </summary>
        private bool _IsMassiveInitializing;
        public bool IsMassiveInitializing
        {
            get => _IsMassiveInitializing;
            private set {
                if (_IsMassiveInitializing == value) {
                    return;
                }
                _IsMassiveInitializing = value;
                RaisePropertyChanged("IsMassiveInitializing");
            }
        }

        private bool _isAppLevelVolumePopupOpen;
        public bool IsAppLevelVolumePopupOpen
        {
            get => _isAppLevelVolumePopupOpen;
            set {
                if (_isAppLevelVolumePopupOpen == value)
                    return;
                _isAppLevelVolumePopupOpen = value;
                RaisePropertyChanged("IsAppLevelVolumePopupOpen");
            }
        }

        /// <summary>
        /// Has no field of its own. It reads and writes the equalizer settings object, so the value
        /// persists when Settings is saved.
        /// </summary>
        public bool IsAdvanced
        {
            get => Settings.Default.Equalizer.IsAdvanced;
            set {
                if (IsAdvanced == value) {
                    return;
                }

                // The getter reads the same setting, so this check repeats the earlier one before
                // writing and raising the notification.
                if (Settings.Default.Equalizer.IsAdvanced != value)
                {
                    Settings.Default.Equalizer.IsAdvanced = value;
                    RaisePropertyChanged();
                }

                // Reapplies the equalizer after any real change, so switching between simple and
                // advanced mode takes effect on the audio at once.
                AudioEffectController.Instance.SetEqualizerEffect();
            }
        }


        /// <summary>
        /// Set by other code when the equalizer differs from the saved preset. ShouldNavigate reads
        /// it to ask about unsaved changes and clears it when the user discards them.
        /// </summary>
        private bool _IsEqualizerChanged;
        public bool IsEqualizerChanged
        {
            get => _IsEqualizerChanged;
            set {
                if (_IsEqualizerChanged == value) {
                    return;
                }
                _IsEqualizerChanged = value;
                RaisePropertyChanged("IsEqualizerChanged");
            }
        }

        /// <summary>
        /// Collapsed after a failed InstallDriver attempt. The field starts at Visibility's default
        /// value.
        /// </summary>
        private Visibility _IsInstallBtnVisible;
        public Visibility IsInstallBtnVisible
        {
            get => _IsInstallBtnVisible;
            set {
                if (_IsInstallBtnVisible == value) {
                    return;
                }
                _IsInstallBtnVisible = value;
                RaisePropertyChanged("IsInstallBtnVisible");
            }
        }

        /// <summary>
        /// Updated through DriverInstallProcess, which DriverManager calls back while installation
        /// runs.
        /// </summary>
        private bool _IsDriverInstalling;
        public bool IsDriverInstalling
        {
            get => _IsDriverInstalling;
            set {
                if (_IsDriverInstalling == value) {
                    return;
                }
                _IsDriverInstalling = value;
                RaisePropertyChanged("IsDriverInstalling");
            }
        }

        /// <summary>
        /// Set true when the driver install succeeds. HideDriverInstComplete and WatchIntro set it
        /// back to false.
        /// </summary>
        private bool _IsDriverInstComplete;
        public bool IsDriverInstComplete
        {
            get => _IsDriverInstComplete;
            set {
                if (_IsDriverInstComplete == value) {
                    return;
                }
                _IsDriverInstComplete = value;
                RaisePropertyChanged("IsDriverInstComplete");
            }
        }


        /// <summary>
        /// Receives every collaborator through injection and starts the page's background activity.
        /// Commands exist before any subscription fires. The driver install, the update download,
        /// the trial timer, the notification fetch and the hotkey setup are all started from here.
        /// </summary>
        public MainPageViewModel(IUpdateManager updateManager, IDialogService dialogService, IAnalyticsLogger analyticsLogger, MassiveManager massiveManager, UserViewModel userViewModel, TimerManager timerManager, NotificationManager notificationManager, DevicesViewModel devicesViewModel, AudioEffectViewModel audioEffectViewModel, Settings settings, HotkeySetup hotkeySetup, AudioDeviceManager deviceManager)
        {
            // Published before anything else, so code reached from later constructor steps can
            // already resolve MainPageViewModel.Instance.
            Instance = this;
            UserViewModel = userViewModel;
            LicenseInfo = userViewModel.License;
            _dialogService = dialogService;
            _analyticsLogger = analyticsLogger;
            _massiveManager = massiveManager;
            _userViewModel = userViewModel;
            _timerManager = timerManager;
            DevicesViewModel = devicesViewModel;
            AudioEffectViewModel = audioEffectViewModel;
            Settings = settings;
            _deviceManager = deviceManager;
            // The feedback player loads volume_level_audio.mp3 from the app's Media folder and
            // starts on the currently selected device.
            _feedbackPlayer = new MediaPlayer { Volume = 1, RealTimePlayback = true, AudioDevice = DevicesViewModel.SelectedAudioDevice, Source = MediaSource.CreateFromUri(new Uri(Path.Combine(ServiceProvider.AppDir, "Media", "volume_level_audio.mp3"))) };
            // System media transport controls and the command manager are turned off, so this
            // short cue does not register as media playback with Windows.
            _feedbackPlayer.SystemMediaTransportControls.IsEnabled = false;
            _feedbackPlayer.CommandManager.IsEnabled = false;

            // Leaving mini mode requires no action; the handler only reacts when the window enters
            // mini mode.
            WindowModeChanged += MainPageViewModel_WindowModeChanged;
            // Runs before the subscriptions below, so the command properties are set by the time
            // any bound control can observe them.
            InitCommands();
            // Mute changes only affect the icon, so only VolumeButtonImage is re-raised.
            AudioEffectController.Instance.MuteStateChanged += (_, isMute) => RaisePropertyChanged("VolumeButtonImage");
            deviceManager.VolumeChanged += (o, e) => RaisePropertyChanged("SystemVolume");            
            // Installs the driver automatically only when it is not yet initialized and the user
            // has already granted permission. Otherwise the install button has to be used.
            if (!IsDriverInitialized && Settings.Default.IsPermissionGranted) {
                InstallDriver();
            }
            _timerManager.Start();

            // Passing true to ObserveProperty pushes the current TrialDays value immediately, so
            // both trial messages are raised once at startup as well as on every later change.
            LicenseInfo.ObserveProperty(p => p.TrialDays, true).Subscribe(s =>
            {
                RaisePropertyChanged("TrialDayMessage");
                RaisePropertyChanged("FirstScreenMessage");
            });
            // Any change of IsBoomAudioOn re-raises with an empty property name, and the current
            // value is pushed once at subscription too.
            _userViewModel.ObserveProperty(u => u.IsBoomAudioOn, true).Subscribe(s =>
            {
                RaisePropertyChanged("");
            });
            // ObserveProperty passes on each change of the manager's download flag and progress.
            // ToReadOnlyReactivePropertySlim turns them into bindable read-only values, with false
            // as the starting download flag.
            IsMassiveDownloading = _massiveManager.ObserveProperty(M => M.IsDownloading, true).ToReadOnlyReactivePropertySlim(false);
            MassiveDownloadProgress = _massiveManager.ObserveProperty(M => M.DownloadProgress, true).ToReadOnlyReactivePropertySlim();
            MassiveAPI.Initializing += MassiveAPI_Initializing;
            // Started without awaiting a result, so construction continues while the update
            // download proceeds.
            updateManager.Download();

            // Only arms a 15-second timer; no dialog appears during construction.
            ShowTrialDialog();
            notificationManager.FetchNotifications();
            hotkeySetup.Setup();
        }

        /// <summary>
        /// Handles MassiveAPI.Initializing. It stores the flag and then raises empty-name
        /// notifications on this view model and on AudioEffectViewModel.
        /// </summary>
        private void MassiveAPI_Initializing(bool isinitializing)
        {
            IsMassiveInitializing = isinitializing;
            RaisePropertyChanged("");
            AudioEffectViewModel.RaisePropertyChanged("");
        }

        /// <summary>
        /// Must run before any command that calls into mainPage, since the constructor leaves that
        /// field unset.
        /// </summary>
        internal void Init(MainPage page)
        {
            mainPage = page;
        }

        /// <summary>
        /// Hides the browser panel when the window switches to mini mode. Switching back does not
        /// reopen it.
        /// </summary>
        private void MainPageViewModel_WindowModeChanged(object sender, EventArgs e)
        {
            if (IsMiniMode)
            {
                IsBrowserPanelVisible = false;
            }
        }

        /// <summary>
        /// Only persists Settings. The event subscriptions made in the constructor are not removed
        /// here.
        /// </summary>
        public void Dispose()
        {
            Settings.Save();
        }

        /// <summary>
        /// Maps each bindable command to its handler. Every command except InstallDriverCommand is
        /// a RelayCommand whose handler receives the command parameter, often ignored.
        /// </summary>
        private void InitCommands()
        {
            BoomCommand = new RelayCommand(BoomToggle);
            TandCCommand = new RelayCommand(TandC);
            SurroundScreenCommand = new RelayCommand(SurroundScreen);
            MoreMenuToggleCommand = new RelayCommand(MoreMenuToggle);
            PlaybackDeviceToggleCommand = new RelayCommand(PlaybackDeviceToggle);
            ToggleIsAdvancedCommand = new RelayCommand(ToggleIsAdvanced);
            ToggleEqualizerCommand = new RelayCommand(ToggleEqualizer);
            EqualizerValueChangedCommand = new RelayCommand(EqualizerValueChanged);
            EqualizerDBPopupCommand = new RelayCommand(EqualizerDBPopup);
            SliderKnobMouseOverCommand = new RelayCommand(SliderKnobMouseOver);
            EqualizerConfirmCommand = new RelayCommand(EqualizerConfirm);
            EqualizerItemCommand = new RelayCommand(EqualizerItem);
            EqualizerCancelCommand = new RelayCommand(EqualizerCancel);
            EqualizerItemsUpdatedCommand = new RelayCommand(EqualizerItemsUpdated);
            AboutCommand = new RelayCommand(About);
            SettingsCommand = new RelayCommand(Setting);
            HelpCommand = new RelayCommand(Help);
            HideMainPageCommand = new RelayCommand(HideMainPage);
            HideBrowserCommand = new RelayCommand(HideBrowser);
            WatchIntroCommand = new RelayCommand(WatchIntro);
            HideDriverInstCompleteCommand = new RelayCommand(HideDriverInstComplete);
            DownloadDriverCommand = new RelayCommand(DownloadDriver);
            OptInMassiveCommand = new RelayCommand(OptInMassive);

            // InstallDriverCommand is a ReactiveCommand subscribed to InstallDriver. It takes no
            // parameter.
            InstallDriverCommand = new ReactiveCommand().WithSubscribe(() =>
            {
                InstallDriver();
            });

            LoginProfileCommand = new RelayCommand(ShowLoginProfile);
            JoinPlaceholderCommand = new RelayCommand(JoinBoom);
        }
        /// <summary>
        /// Acts on the current IsBoomAudioOn value and does not flip it, so the flag must already
        /// hold the new state. When it is on, the Fidelity effect and equalizer are set up; when it
        /// is off, all effects are reset.
        /// </summary>
        internal void ToggleBoomAudio()
        {
            if (IsBoomAudioOn)
            {
                AudioEffectController.Instance.InitEffectAndEqualizer(Effect.Fidelity);
            }
            else
            {
                AudioEffectController.Instance.ResetEffects();
            }
        }
        /// <summary>
        /// Opens the account flow at the LaunchAccount page.
        /// </summary>
        private void JoinBoom(object obj)
        {
            _userViewModel.GoToPage(AccountPage.LaunchAccount);
        }
        /// <summary>
        /// Logged-in users get the profile browser and everyone else gets the login page.
        /// ProfileScreen is recorded in both cases.
        /// </summary>
        private void ShowLoginProfile(object obj)
        {
            if (LicenseInfo.IsLoggedIn)
            {
                ShowProfile();
            }
            else
            {
                ShowLogin();
            }
            _analyticsLogger.RecordEvent(Event.ProfileScreen);
        }

        /// <summary>
        /// Loads the profile page in the in-app browser when online, and shows the offline notice
        /// otherwise.
        /// </summary>
        internal void ShowProfile()
        {
            if (LibraryHelper.IsInternetAvailable())
            {
                _userViewModel.IsProgressVisible = true;

                _analyticsLogger.RecordEvent(Event.ProfileScreen);

                // The URL carries the device id, app access token, user id and session id as path
                // segments, followed by the language code and TrialDays as query values. All of
                // them come from persisted settings or LicenseInfo.
                string applicationStartUrl = $"{Constants.BaseLoginUrl}profile/info/{PersistentSettings.User.DeviceId}/{Settings.Default.UserInfo.AppAccessToken}/{Settings.Default.UserInfo.UserId}/{Settings.Default.UserInfo.SessionId}?dv=ws&lang={App.SystemLanguageCode}&td={LicenseInfo.TrialDays}";
                mainPage.ShowBrowser(applicationStartUrl);

                // A logged-in user without a recorded purchase has the purchase state re-checked
                // each time the profile opens.
                if (LicenseInfo.IsLoggedIn && !LicenseInfo.IsPurchased)
                {
                    _userViewModel.ValidatePurchaseState();
                }

            }
            else
            {
                // No browser opens and the progress indicator is left unchanged on this path.
                LibraryHelper.InternetUnavailable();

            }
        }
        /// <summary>
        /// Clears any pending progress indicator before switching to the LaunchAccount page.
        /// </summary>
        internal void ShowLogin()
        {
            _userViewModel.IsProgressVisible = false;
            _userViewModel.GoToPage(AccountPage.LaunchAccount);
        }
        /// <summary>
        /// Toggles the opt-in based on the stored flag, then raises empty-name notifications on
        /// this view model and on AudioEffectViewModel.
        /// </summary>
        private void OptInMassive(object obj)
        {
            // A user who has not opted in goes through the consent dialog, and only its Accept
            // button starts the opt-in.
            if (!Settings.Default.HasOptedInForMassive)
            {
                ShowMassiveDialog();
            }
            else
            {
                // Opting out also stops the current boom session.
                MassiveAPI.OptOutUser();
                AudioEffectController.Instance.StopBoomSession();
            }
            RaisePropertyChanged("");
            AudioEffectViewModel.RaisePropertyChanged("");
        }

        /// <summary>
        /// Shows the consent dialog with the MassiveAPI logo. By the argument order used elsewhere
        /// with ShowDialog, FAQ is the primary button, Accept the secondary and Decline the
        /// alternate.
        /// </summary>
        public void ShowMassiveDialog()
        {
            var dialogResult = _dialogService.ShowDialogWithIcon(LocStrings.MassiveSDKDescriptionMessage, DialogBoxButtons.PrimarySecondaryAlternate, LocStrings.Boom3DLiteText, "", LocStrings.FAQText, LocStrings.AcceptText, LocStrings.DeclineText, "/Boom3D;component/MassiveSDK/Assets/MassiveLogo.png", 40, 100);
            // Accept starts the installer download with false. The trial timer calls the same
            // method with true. Decline leads to no action.
            if (dialogResult == DialogBoxResult.SecondaryButton)
            {
                _massiveManager.DownloadMassiveInstallerAsync(false);
            }
            else if (dialogResult == DialogBoxResult.PrimaryButton)
            {
                LibraryHelper.StartDefaultBrowser(Constants.MassiveFAQUrl);
            }
        }

        /// <summary>
        /// Opens the driver download page in the default browser and records a DriverDownload
        /// event.
        /// </summary>
        private void DownloadDriver(object obj)
        {
            LibraryHelper.StartDefaultBrowser(Constants.DriverDownloadUrl);
            _analyticsLogger.RecordEvent(Event.DriverDownload);
        }
        /// <summary>
        /// Guards navigation away from the page. With no unsaved equalizer changes it returns true.
        /// Otherwise a Yes answer discards the changes through MainPage and allows navigation, and
        /// No keeps the user on the page.
        /// </summary>
        internal bool ShouldNavigate()
        {
            if (IsEqualizerChanged)
            {
                if (_dialogService.ShowDialog(LocStrings.UnsavedPresetText, DialogBoxButtons.PrimarySecondary, "", "", LocStrings.YesText, LocStrings.NoText) == DialogBoxResult.PrimaryButton)
                {
                    IsEqualizerChanged = false;
                    MainPage.Instance.CancelEqualizerChange();
                    return true;
                }
                // Any result other than the primary button, including closing the dialog, blocks
                // navigation and leaves the equalizer edits in place.
                return false;
            }

            return true;
        }


        /// <summary>
        /// Defers the trial check by 15 seconds after startup. On its tick, the timer either
        /// restarts the installer download for opted-in users or shows at most one day-based
        /// upgrade prompt chosen from LicenseInfo.DaysUsed.
        /// </summary>
        internal void ShowTrialDialog()
        {
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(15)
            };

            // The lambda captures the local timer, so the tick can stop its own timer.
            timer.Tick += (s, e) =>
            {
                // Purchased licenses skip all prompts and downloads.
                if (!LicenseInfo.IsPurchased)
                {
                    // For users who already opted in, the installer download is started again
                    // instead of showing any prompt.
                    if (Settings.Default.HasOptedInForMassive)
                    {
                        _massiveManager.DownloadMassiveInstallerAsync(true);
                    }
                    else
                    {
                        if ((Settings.Default.HasOptedInForMassive && MassiveAPI.IsUserOptedIn()))
                        {
                            return;
                        }
                        // Only the listed DaysUsed values show a prompt. For example, DaysUsed 9,
                        // not logged in and ShowDay09 still true clears ShowDay09 and shows the
                        // day 9 prompt, while DaysUsed 10 shows nothing.
                        switch (LicenseInfo.DaysUsed)
                        {
                            case 3:
                                if (!LicenseInfo.IsLoggedIn && Settings.Offer.ShowDay03)
                                {
                                    // The offer flag is cleared before the dialog opens, so the
                                    // day 3, 9, 14, 15 and 30 prompts appear at most once however
                                    // the dialog is closed.
                                    Settings.Offer.ShowDay03 = false;
                                    ShowTrialDialog(LocStrings.PopupDay3Title, LocStrings.PopupDay3Message);
                                }
                                break;
                            case 9:
                                if (!LicenseInfo.IsLoggedIn && Settings.Offer.ShowDay09)
                                {
                                    Settings.Offer.ShowDay09 = false;
                                    ShowTrialDialog(LocStrings.PopupDay9Title, LocStrings.PopupDay9Message);
                                }
                                break;
                            case 14:
                                if (!LicenseInfo.IsLoggedIn && Settings.Offer.ShowDay14)
                                {
                                    Settings.Offer.ShowDay14 = false;
                                    ShowTrialDialog(LocStrings.PopupDay14Title, LocStrings.PopupDay14Message);
                                }
                                break;
                            case 15:
                                if (!LicenseInfo.IsLoggedIn && Settings.Offer.ShowDay15)
                                {
                                    Settings.Offer.ShowDay15 = false;
                                    ShowTrialDialog(LocStrings.PopupDay1530Title, LocStrings.PopupDay15Message);
                                }
                                break;
                            // Day 16 has no offer flag, so a user who is not logged in sees this
                            // expiry prompt on every launch that day.
                            case 16:
                                if (!LicenseInfo.IsLoggedIn)
                                {
                                    ShowTrialDialog(LocStrings.YourTrialHasExpiredText, LocStrings.PopupDay16Message);
                                }
                                break;
                            // Days 30 and 31 apply only to logged-in users. Day 30 is limited by
                            // its flag, while day 31 repeats like day 16.
                            case 30:
                                if (LicenseInfo.IsLoggedIn && Settings.Offer.ShowDay30)
                                {
                                    Settings.Offer.ShowDay30 = false;
                                    ShowTrialDialog(LocStrings.PopupDay1530Title, LocStrings.PopupDay30Message);
                                }
                                break;
                            case 31:
                                if (LicenseInfo.IsLoggedIn)
                                {
                                    ShowTrialDialog(LocStrings.YourTrialHasExpiredText, LocStrings.PopupDay31Message);
                                }
                                break;
                        }
                    }
                }
                // The timer stops itself at the end of the tick, so the checks above are made once
                // per call.
                timer.Stop();
            };

            timer.Start();
        }

        /// <summary>
        /// Maps the prompt's buttons to actions based on login state and IsMassiveEnabled. Buy
        /// always leads to Purchase. Signup brings the main window forward and goes to the
        /// CheckSignup page. The Lite choice opens the consent dialog.
        /// </summary>
        private void ShowTrialDialog(string title, string message)
        {
            // Users who are not logged in are offered Buy and Signup, plus the Lite option when
            // IsMassiveEnabled is set.
            if (!LicenseInfo.IsLoggedIn)
            {
                if (IsMassiveEnabled)
                {
                    var dialogResult = _dialogService.ShowDialog(message, DialogBoxButtons.PrimarySecondaryAlternate, title, "", LocStrings.BuyText, LocStrings.SignupText, LocStrings.GetBoom3DLiteText);
                    if (dialogResult == DialogBoxResult.PrimaryButton)
                    {
                        Purchase();
                    }
                    else if (dialogResult == DialogBoxResult.SecondaryButton)
                    {
                        // The main window is brought forward first because the prompt may come
                        // from the tray or a background state.
                        System.Windows.Application.Current.MainWindow.Activate();
                        _userViewModel.GoToPage(AccountPage.CheckSignup);
                    }
                    else if (dialogResult == DialogBoxResult.AlternateButton)
                    {
                        ShowMassiveDialog();
                    }
                }
                else
                {
                    var dialogResult = _dialogService.ShowDialog(message, DialogBoxButtons.PrimarySecondary, title, "", LocStrings.BuyText, LocStrings.SignupText);
                    if (dialogResult == DialogBoxResult.PrimaryButton)
                    {
                        Purchase();
                    }
                    else if (dialogResult == DialogBoxResult.SecondaryButton)
                    {
                        System.Windows.Application.Current.MainWindow.Activate();
                        _userViewModel.GoToPage(AccountPage.CheckSignup);
                    }
                }
            }
            else if (LicenseInfo.IsLoggedIn)
            {
                // Logged-in users are offered Buy, plus the Lite option as the secondary button
                // when IsMassiveEnabled is set.
                DialogBoxResult dialogResult;
                if (IsMassiveEnabled)
                {
                    dialogResult = _dialogService.ShowDialog(message, DialogBoxButtons.PrimarySecondary, title, "", LocStrings.BuyText, LocStrings.GetBoom3DLiteText);
                }
                else
                {
                    // Without MassiveAPI only the primary Buy button is requested, so the
                    // secondary branch below is reached only from the two-button dialog.
                    dialogResult = _dialogService.ShowDialog(message, DialogBoxButtons.Primary, title, "", LocStrings.BuyText, "Cancel");
                }

                // A dismissed dialog matches neither branch and does nothing.
                if (dialogResult == DialogBoxResult.PrimaryButton)
                {
                    Purchase();
                }
                else if (dialogResult == DialogBoxResult.SecondaryButton)
                {
                    ShowMassiveDialog();
                }
            }
        }

        /// <summary>
        /// Toggles boom audio only when CanUseBoom allows it. Otherwise CanUseBoom has already
        /// stopped the session.
        /// </summary>
        private void BoomToggle(object obj)
        {
            if (CanUseBoom())
            {
                ToggleBoomAudio();
            }
        }

        /// <summary>
        /// Blocks boom only when all three hold: the license is expired, the user has not joined,
        /// and nothing was purchased. In that case it also stops any running boom session as a side
        /// effect.
        /// </summary>
        internal bool CanUseBoom()
        {
            if (LicenseInfo.IsExpired && !LicenseInfo.HasJoined && !LicenseInfo.IsPurchased)
            {
                AudioEffectController.Instance.StopBoomSession();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Forwards the updated dropdown item to the page and marks the update as Manual.
        /// </summary>
        private void EqualizerItemsUpdated(object sender)
        {
            mainPage.UpdateEqualizerAndDropDown(sender as DropDownModel, ActionType.Manual);
        }

        private void EqualizerCancel(object obj)
        {
            mainPage.EqualizerUpdateCancel();
        }

        /// <summary>
        /// Accepts either an EqualizerItem control, using its DataContext, or a DropDownModel
        /// passed directly, and then checks whether the chosen preset is allowed.
        /// </summary>
        private void EqualizerItem(object sender)
        {
            DropDownModel model = null;

            if (sender is EqualizerItem item)
            {
                model = (item).DataContext as DropDownModel;
            }
            else
            {
                model = sender as DropDownModel;
            }
            // For an expired license of a joined user, presets other than EQIndex 0, 4 and 17
            // trigger the upgrade prompt. Buy leads to Purchase, and Later does nothing more.
            if (LicenseInfo.IsExpired && LicenseInfo.HasJoined && model.EQIndex != 4 && model.EQIndex != 17 && model.EQIndex != 0)
            {
                if (_dialogService.ShowDialog(LocStrings.JoinBoomEffectPromptText, DialogBoxButtons.PrimarySecondary, LocStrings.JoinBoomEffectTitleText, "", LocStrings.BuyText, LocStrings.LaterText) == DialogBoxResult.PrimaryButton)
                {
                    Purchase();
                }
            }

        }
        /// <summary>
        /// Saving a new equalizer preset is left to the page.
        /// </summary>
        private void EqualizerConfirm(object obj)
        {
            mainPage.AddEqualizer();
        }
        /// <summary>
        /// Shows the edit-equalizer hint on knob hover, but only while onboarding still allows it.
        /// Nothing here hides it again.
        /// </summary>
        private void SliderKnobMouseOver(object obj)
        {
            if (Settings.Onboarding.CanShowEditEqualizerHint)
            {
                IsEditEqualizerHintVisible = true;
            }
        }
        /// <summary>
        /// Moves focus to the title box of the equalizer dropdown so a preset name can be typed
        /// straight away.
        /// </summary>
        private void EqualizerDBPopup(object obj)
        {
           mainPage.EqualizerDropDown.SetFocusOnTitleBox();
        }

        private void EqualizerValueChanged(object obj)
        {
            AudioEffectController.Instance.SetEqualizerEffect();
        }
        private void ToggleEqualizer(object obj)
        {
            AudioEffectController.Instance.InitEqualizer();
        }
        private void ToggleIsAdvanced(object obj)
        {
            AudioEffectController.Instance.SetEqualizerEffect();
        }
        private void PlaybackDeviceToggle(object obj)
        {
            IsPlaybackDevicePopupOpen = true;
        }

        private void MoreMenuToggle(object obj)
        {
            IsMoreMenuOpen = true;
        }
        /// <summary>
        /// Runs the page's helper-text animation on every click. The surround hint flag is set only
        /// while onboarding allows it.
        /// </summary>
        private void SurroundScreen(object obj)
        {
            mainPage.AnimateHelperText();
            if (Settings.Default.Onboarding.CanShowSurroundScreenHint)
            {
                IsSurroundScreenHitVisible = true;
            }
        }

        /// <summary>
        /// Opens the privacy policy page in the default browser, with the system language code as
        /// the lang query value.
        /// </summary>
        private void TandC(object obj)
        {
            LibraryHelper.StartDefaultBrowser("https://www.vendor.example/boom3d/windows/privacypolicy.php?lang=" + App.SystemLanguageCode);
        }
        /// <summary>
        /// About and Settings navigate only if ShouldNavigate agrees. The analytics event is
        /// recorded either way.
        /// </summary>
        private void About(object obj)
        {
            if (ShouldNavigate())
            {
                Chrome.Instance.Navigate(new AboutView());
            }
            _analyticsLogger.RecordEvent(Event.About);
        }
        /// <summary>
        /// Delegates to the parameterless Help, then records the Help event.
        /// </summary>
        private void Help(object obj)
        {
            Help();
            _analyticsLogger.RecordEvent(Event.Help);
        }
        private void Setting(object obj)
        {
            if (ShouldNavigate())
            {
                Chrome.Instance.Navigate(new SettingsView());
            }
            _analyticsLogger.RecordEvent(Event.Settings);
        }
        /// <summary>
        /// The close event and the current effect details are recorded before the unsaved-changes
        /// check, so they are logged even if the user cancels the hide.
        /// </summary>
        private void HideMainPage(object obj)
        {
            _analyticsLogger.RecordEvent(Event.MainWindowClosed, EffectDetails);
            if (ShouldNavigate())
            {
                HideCommand?.Execute(this);
            }
        }
        private void HideBrowser(object obj)
        {
            IsBrowserPanelVisible = false;
        }

        /// <summary>
        /// Builds the analytics payload for the window-closed event. Volume, headphone type and
        /// effect state are always included; effect name and intensity and EQ state only while boom
        /// audio is on; advanced mode and preset only while the equalizer is also on. For example,
        /// boom off yields just the three base entries with EffectState "OFF".
        /// </summary>
        private Dictionary<string, object> EffectDetails
        {
            get {
                Dictionary<string, object> changes =
                    new Dictionary<string, object>
                    {
                    { Property.Volume, Convert.ToString(SystemVolume) },
                    { Property.HeadphoneType, HeadphoneTypeName },
                    { Property.EffectState, Settings.Default.IsBoomAudioOn ? "ON" : "OFF" },
                    };

                if (Settings.Default.IsBoomAudioOn)
                {
                    changes.Add(Property.ActiveEffect, CurrentEffectName);
                    changes.Add(Property.EffectIntensity, EffectIntensity);
                    changes.Add(Property.EQState, Settings.Default.Equalizer.IsEqualizerOn ? "ON" : "OFF");
                    if (Settings.Default.Equalizer.IsEqualizerOn)
                    {
                        changes.Add(Property.AdvancedMode, Settings.Default.Equalizer.IsAdvanced ? "ON" : "OFF");

                        // The selected preset is reported as "Custom" once edited, otherwise by
                        // its Text. No preset entry is added when the selection is not a
                        // DropDownModel.
                        DropDownModel model = MainPage.Instance.EqualizerDropDown.EQList.SelectedItem as DropDownModel;
                        if (model != null)
                        {
                            changes.Add(Property.ActivePreset, model.IsChanged ? "Custom" : model.Text);
                        }

                    }
                }
                return changes;
            }
        }

        /// <summary>
        /// Turns the stored output device index into a readable label for analytics. Any index that
        /// does not match a listed PlaybackDeviceType gives "Unknown".
        /// </summary>
        private string HeadphoneTypeName
        {
            get {
                switch ((PlaybackDeviceType)Settings.Default.OutputDeviceTypeIndex)
                {
                    case PlaybackDeviceType.BluetoothHeadphone:
                        return "Bluetooth Headphone";
                    case PlaybackDeviceType.BuiltinSpeakers:
                        return "Builtin Speakers";
                    case PlaybackDeviceType.InCanalEarphones:

                        return "In Canal Earphones";
                    case PlaybackDeviceType.InEarEarphones:
                        return "In Ear Earphones";
                    case PlaybackDeviceType.OverEarHeadphones:
                        return "Over Ear Headphones";
                    case PlaybackDeviceType.ExternalSpeakers:
                        return "External Speakers";
                    default:
                        return "Unknown";
                }
            }
        }

        /// <summary>
        /// Checks the effect flags in a fixed priority order and returns the first one that is on,
        /// falling back to "Fidelity". For example, with Ambience and Pitch both on, the result is
        /// "Ambience".
        /// </summary>
        private string CurrentEffectName
        {
            get {
                if (Settings.Default.Effects.Is3DSurroundOn)
                {
                    return "3D Surround";
                }
                else if (Settings.Default.Effects.IsAmbienceOn)
                {
                    return "Ambience";
                }
                else if (Settings.Default.Effects.IsNightModeOn)
                {
                    return "Night Mode";
                }
                else if (Settings.Default.Effects.IsSpatialOn)
                {
                    return "Spatial";
                }
                else if (Settings.Default.Effects.IsPitchOn)
                {
                    return "Pitch";
                }

                return "Fidelity";
            }
        }

        /// <summary>
        /// Uses the same priority order as CurrentEffectName, so the reported intensity always
        /// belongs to the reported effect.
        /// </summary>
        private double EffectIntensity
        {
            get {
                if (Settings.Default.Effects.Is3DSurroundOn)
                {
                    return Settings.Default.Effects.SurroundValue;
                }
                else if (Settings.Default.Effects.IsAmbienceOn)
                {
                    return Settings.Default.Effects.AmbienceValue;
                }
                else if (Settings.Default.Effects.IsNightModeOn)
                {
                    return Settings.Default.Effects.NightModeValue;
                }
                else if (Settings.Default.Effects.IsSpatialOn)
                {
                    return Settings.Default.Effects.SpatialValue;
                }
                else if (Settings.Default.Effects.IsPitchOn)
                {
                    return Settings.Default.Effects.PitchValue;
                }

                return Settings.Default.Effects.FidelityValue;
            }
        }

        /// <summary>
        /// Backs IsEditEqualizerHintVisible. Only SliderKnobMouseOver sets it here, and always to
        /// true.
        /// </summary>
        private bool _isEditEqualizerHintVisible;
        public bool IsEditEqualizerHintVisible
        {
            get => _isEditEqualizerHintVisible;
            private set {
                if (_isEditEqualizerHintVisible == value)
                    return;
                _isEditEqualizerHintVisible = value;
                RaisePropertyChanged("IsEditEqualizerHintVisible");
            }
        }
        /// <summary>
        /// Closes the install-complete panel and records StartBoomin.
        /// </summary>
        private void HideDriverInstComplete(object obj)
        {
            IsDriverInstComplete = false;
            _analyticsLogger.RecordEvent(Event.StartBoomin);
        }

        /// <summary>
        /// Closes the install-complete panel, records WatchIntro, and navigates to the onboarding
        /// video.
        /// </summary>
        private void WatchIntro(object obj)
        {
            IsDriverInstComplete = false;
            _analyticsLogger.RecordEvent(Event.WatchIntro);
            Chrome.Instance.Navigate(new OnboardVideoView());
        }
        /// <summary>
        /// An async void install run from the constructor or the command. It counts the attempt,
        /// lets DriverManager report progress through DriverInstallProcess, and either restarts the
        /// app on success or hides the install button on failure.
        /// </summary>
        private async void InstallDriver()
        {
            _analyticsLogger.RecordEvent(Event.InstallDriver);
            // The attempt counter goes up before installation starts, so failed or interrupted
            // attempts are counted too.
            Settings.Default.DriverInstallAttempt++;
            if (await DriverManager.InstallDriverAsync(DriverInstallProcess))
            {
                IsDriverInstComplete = true;
                // On success a new app instance is launched, and the current WPF application then
                // shuts down so the newly installed driver is picked up.
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                IsInstallBtnVisible = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Progress callback given to DriverManager; it sets IsDriverInstalling from the
        /// installer's state.
        /// </summary>
        private void DriverInstallProcess(bool isInstalling)
        {
            IsDriverInstalling = isInstalling;
        }

        #region MassiveSDK Controls

        /// <summary>
        /// Selects a saved equalizer preset by its title by writing its index into settings. When
        /// no item has that title the stored index stays as it was.
        /// </summary>
        public void ChangeEqualizerByEQTitle(string eqTitle)
        {
            // Dispatcher.Invoke runs the lookup synchronously on the UI thread, so it can be
            // called from other threads and returns only after the index is set.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // An empty list is filled first, so a title lookup made before the dropdown was
                // ever opened can still match.
                if (MainPage.Instance.EqualizerDropDown.EQList.Items.Count == 0)
                {
                    MainPage.Instance.EqualizerDropDown.UpdateItems(false);
                }
                // The first item whose Title matches exactly is used; any later items with the
                // same title are ignored.
                DropDownModel eqModel = MainPage.Instance.EqualizerDropDown.EQList.Items.Cast<DropDownModel>().Where(x => x.Title == eqTitle).FirstOrDefault();
                if (eqModel != null)
                {
                    Settings.Default.Equalizer.EqualizerSelectedIndex = MainPage.Instance.EqualizerDropDown.EQList.Items.IndexOf(eqModel);
                }
            });
        }

        #endregion
    }
}

/*
 * Main window state that ties the audio engine, license store, user account and driver installer
 * to bindable properties and commands. The constructor wires device, mute, timer and app-volume
 * events, prepares the volume feedback clip, turns Boom on and starts the driver install, update
 * download, timer, notification fetch and hotkey setup. Each timer tick refreshes the user and
 * purchase state, then re-raises the license-dependent text. Most properties read and write
 * `Settings.Default` directly, so the view and the persisted settings share one source of state.
 */
using AudioEngine.Audio;
using AudioEngine.Extensions;
using Boom3D.Controls;
using Boom3D.Helpers;
using Boom3D.Services;
using Boom3D.ViewModels;
using Boom3D.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using JalnoZa.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using static Boom3D.DriverManager;
using Application = System.Windows.Application;
using Settings = Foundation.Core.Settings;

namespace Boom3D;

public partial class MainViewModel : ViewModelBase
{
    readonly MediaPlayer _feedbackPlayer;
    readonly TimerManager timerManager;

    [ObservableProperty] private bool isBusy;
    readonly AudioDeviceManager _deviceManager;
    readonly ILogger _fileLogger;
    readonly IUserAccount userAccount;
    public event Action UnregisterSuccess;
    readonly DriverManager _driverManager;
    readonly AudioEffectController audioEffectController;

    public bool IsSurroundScreenHitVisible { get; set; }
    public string TrialDayMessage 
    { 
        get 
        {
            // A value of 1 means the trial ends today. Otherwise one day is subtracted for
            // display: TrialDays 5 gives "4 " with the plural word, 2 gives "1 " with the
            // singular, and 0 stays "0 " with the singular because 0 is not above 2.
            if (Store.License.TrialDays != 1)
            {
                return Convert.ToString(Convert.ToInt32(Store.License.TrialDays != 0 ? Store.License.TrialDays - 1 : 0)) + " " + string.Format(Loc.LocStrings.DaysRemainingText, Convert.ToInt32(Store.License.TrialDays) > 2 ? Loc.LocStrings.DaysText : Loc.LocStrings.DayText);
            }
            else
            {
                return Loc.LocStrings.ExpiringTodayText;
            }
        }
    }
    /// <summary>
    /// On first run the count starts one higher, so with DaysUsed 3 the message shows 28, or 27
    /// after the first run.
    /// </summary>
    public string FirstScreenMessage { get => string.Format(Loc.LocStrings.SignUpMessageText, Settings.Default.IsFirstRun ? 31 - Store.License.DaysUsed : 30 - Store.License.DaysUsed); }
    public DevicesViewModel DevicesViewModel { get; }
    public AudioEffectViewModel AudioEffectViewModel { get; }
    public Settings Settings { get; }
    
    public IStore Store { get; }
    public AppVolumeViewModel AppVolumeViewModel { get; }

    public bool IsBoomAudioOn
    {
        get => Settings.Default.IsBoomAudioOn;
        set
        {
            Settings.Default.IsBoomAudioOn = value;
            OnPropertyChanged(nameof(IsBoomAudioOn));
        }
    }

    public int SystemVolume
    {
        // The device manager holds a fraction and the binding uses a percentage; the setter
        // converts back with ToFraction before writing.
        get => _deviceManager.Volume.ToPercent();
        set
        {
            _deviceManager.Volume = value.ToFraction();
            PlayVolumeFeedback();
            OnPropertyChanged(nameof(SystemVolume));
            // The button image depends on the volume, so it is refreshed with it.
            OnPropertyChanged(nameof(VolumeButtonImage));
        }
    }
    private bool IsSound = true;
    private void PlayVolumeFeedback()
    {
        // Only plays when the user has audio feedback enabled.
        if (IsSound && Settings.Default.IsAudioFeedbackOn)
        {
            IsSound = false;
            // The output is set on every call so the clip follows the currently selected playback
            // device.
            _feedbackPlayer.AudioDevice = DevicesViewModel.SelectedPlaybackDevice;
            // Rewinding restarts the clip on each change instead of letting a running clip
            // continue.
            _feedbackPlayer.Position = TimeSpan.Zero;
            _feedbackPlayer.Play();
            IsSound = true;
        }
    }

    /// <summary>
    /// When muted, -1 is passed so the mute image is chosen whatever the volume is.
    /// </summary>
    public string VolumeButtonImage => audioEffectController.IsMute ? LibraryHelper.GetVolumeImageByValue(-1) : LibraryHelper.GetVolumeImageByValue(SystemVolume);

    public bool IsAdvanced
    {
        get => Settings.Default.Equalizer.IsAdvanced;
        set
        {
            // The setting is written only when it differs, but the equalizer is reapplied and the
            // change raised even for an unchanged value.
            if (Settings.Default.Equalizer.IsAdvanced != value)
            {
                Settings.Default.Equalizer.IsAdvanced = value;
            }

            audioEffectController.SetEqualizerEffect();
            OnPropertyChanged(nameof(IsAdvanced));
        }
    }

    /// <summary>
    /// False when the device manager reports no Boom audio device, and also when the manager itself
    /// is null.
    /// </summary>
    public bool IsDriverInitialized => _deviceManager?.BoomAudioDevice != null;

    public event EventHandler<bool> OnMiniModeChanged;
    public bool IsMiniMode
    {
        get => Settings.Default.IsMiniMode;
        set
        {
            Settings.Default.IsMiniMode = value;
            // Listeners get the new mode before the binding is notified.
            OnMiniModeChanged?.Invoke(this, value);
            OnPropertyChanged(nameof(IsMiniMode));
        }
    }

    public MainViewModel(IUpdateManager updateManager, IAnalytics analyticsLogger, TimerManager timerManager,
        NotificationManager notificationManager, DevicesViewModel devicesViewModel,
        AudioEffectViewModel audioEffectViewModel, Settings settings, HotkeySetup hotkeySetup,
        AudioDeviceManager deviceManager, ILogger logger, IStore store, IUserAccount userAccount, DriverManager driverManager, AudioEffectController audioEffectController, AppVolumeViewModel appVolumeViewModel)
    {
        DevicesViewModel = devicesViewModel;
        AudioEffectViewModel = audioEffectViewModel;
        Settings = settings;
        Store = store;
        this.userAccount = userAccount;
        analytics = analyticsLogger;
        this.timerManager = timerManager;
        _deviceManager = deviceManager;
        _fileLogger = logger;
        _driverManager = driverManager;
        this.audioEffectController = audioEffectController;
        this.AppVolumeViewModel = appVolumeViewModel;
        AppVolumeViewModel.SelectionUpdated += AppVolumeViewModel_SelectionUpdated;
        this.timerManager.TimerElapsed += TimerManager_TimerElapsed;

        _feedbackPlayer = new MediaPlayer()
        {
            Volume = 1,
            RealTimePlayback = true,
            AudioDevice = DevicesViewModel.SelectedPlaybackDevice,
            Source = MediaSource.CreateFromUri(new Uri(System.IO.Path.Combine(ServiceProvider.AppDir, "Media", "volume_level_audio.mp3")))
        };
        // Keeps the feedback clip out of the system media controls and away from media key
        // commands.
        _feedbackPlayer.SystemMediaTransportControls.IsEnabled = false;
        _feedbackPlayer.CommandManager.IsEnabled = false;
        audioEffectController.TurnOnBoom();

        OnPropertyChanged(nameof(IsDriverInitialized));
        // The driver is installed automatically only when it is missing and permission was granted
        // earlier; the install starts without being awaited, so construction carries on.
        if (!IsDriverInitialized && Settings.IsPermissionGranted) InstallDriver();
        audioEffectController.MuteStateChanged += (s, isMute) => OnPropertyChanged(nameof(VolumeButtonImage));
        deviceManager.VolumeChanged += (o, e) => { OnPropertyChanged(nameof(SystemVolume)); OnPropertyChanged(nameof(VolumeButtonImage)); };

        updateManager.Download();
        this.timerManager.Start();
        notificationManager.FetchNotifications();
        hotkeySetup.Setup();
    }

    private void TimerManager_TimerElapsed()
    {
        Update();
    }
    private async void Update()
    {
        // User details are refreshed before the purchase state is read, and the bound text is
        // raised only after both finish.
        await userAccount.UpdateUserAsync();
        await userAccount.GetPurchaseState();
        RaiseOnPropertyChanged();
    }

    private void AppVolumeViewModel_SelectionUpdated(string eqTitle)
    {
        _fileLogger.RecordEvent(nameof(AppVolumeViewModel_SelectionUpdated) + "()");
        // Runs on the UI dispatcher because it reads and fills the main page's equalizer list.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // An empty list is filled first so the title lookup has items to search.
            if (MainPage.Instance.EqualizerDropDown.EQList.Items.Count == 0)
            {
                MainPage.Instance.EqualizerDropDown.UpdateItems();
            }
            var selectedItem = MainPage.Instance.EqualizerDropDown.EQList.Items.Cast<DropDownModel>()
                .Where(x => x.Title == eqTitle).FirstOrDefault();
            // When no preset has this title, the stored index is left as it was.
            if (selectedItem != null)
            {
                Settings.Default.Equalizer.EqualizerSelectedIndex = MainPage.Instance.EqualizerDropDown.EQList.Items.IndexOf(selectedItem);
            }
        });
    }

    [RelayCommand]
    private void ToggleBoom()
    {
        if (CanUseBoom())
            audioEffectController.ToggleEffects();
        else
            audioEffectController.ResetEffects();
    }
    /// <summary>
    /// Any one condition is enough: an unexpired trial, a joined account or a purchase.
    /// </summary>
    internal bool CanUseBoom()
    {
        return !Store.License.IsExpired || Store.License.HasJoined || Store.License.IsPurchased;
    }

    [RelayCommand]
    public async Task Unregister()
    {
        IsBusy = true;
        var result = await userAccount.Logout();
        // A failed logout changes no settings; IsBusy is cleared either way.
        if (result.IsSuccess)
        {
            UnregisterSuccess?.Invoke();
            // An unset playlist choice (-1) is reset to the first option.
            if (Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex == -1)
            {
                Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;
            }
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
        }
        IsBusy = false;
    }

    [RelayCommand]
    private void TandC()
    {
        LibraryHelper.StartDefaultBrowser($"https://www.jalnoza.com/boom3d/windows/privacypolicy.php?lang={App.SystemLanguageCode}");
    }

    [RelayCommand]
    private void Help()
    {
        base.Help();
        analytics.RecordEvent(LogConstant.Event.Help);
    }

    private Dictionary<string, object> EffectDetails
    {
        get
        {
            var details = new Dictionary<string, object>
            {
                { LogConstant.Property.Volume, Convert.ToString(SystemVolume)},
                { LogConstant.Property.HeadphoneType, HeadphoneTypeName },
                { LogConstant.Property.EffectState, Settings.Default.IsBoomAudioOn ? "ON" : "OFF" }
            };
            // Effect, intensity and EQ keys are added only while Boom is on, and the advanced and
            // preset keys only while the equalizer is also on. A modified preset is logged as
            // "Custom" instead of its name.
            if (Settings.Default.IsBoomAudioOn)
            {
                details.Add(LogConstant.Property.ActiveEffect, CurrentEffectName);
                details.Add(LogConstant.Property.EffectIntensity, EffectIntensity);
                details.Add(LogConstant.Property.EQState, Settings.Default.Equalizer.IsEqualizerOn ? "ON" : "OFF");
                if (Settings.Default.Equalizer.IsEqualizerOn)
                {
                    details.Add(LogConstant.Property.AdvancedMode, Settings.Default.Equalizer.IsAdvanced ? "ON" : "OFF");
                    if (MainPage.Instance.EqualizerDropDown.EQList.SelectedItem is DropDownModel selecteditem)
                    {
                        details.Add(LogConstant.Property.ActivePreset, selecteditem.IsChanged ? "Custom" : selecteditem.Text);
                    }
                }
            }
            return details;
        }
    }
    /// <summary>
    /// The stored index is cast to the device type enum; an index with no matching case is reported
    /// as "Unknown".
    /// </summary>
    private string HeadphoneTypeName =>
        (PlaybackDeviceType)Settings.Default.OutputDeviceTypeIndex switch
        {
            PlaybackDeviceType.BluetoothHeadphone => "Bluetooth Headphone",
            PlaybackDeviceType.BuiltInSpeakers => "Builtin Speakers",
            PlaybackDeviceType.ExternalSpeakers => "External Speakers",
            PlaybackDeviceType.InCanalEarphones => "In Canal Earphones",
            PlaybackDeviceType.InEarEarphones => "In Ear Earphones",
            PlaybackDeviceType.OverEarHeadphones => "Over Ear Headphones",
            _ => "Unknown",
        };
    /// <summary>
    /// The first enabled effect in this order wins; with none enabled it reports "Fidelity".
    /// EffectIntensity checks the same order, so both describe the same effect.
    /// </summary>
    private string CurrentEffectName => Settings.Default.Effects.Is3DSurroundOn ? "3D Surround" :
         Settings.Default.Effects.IsAmbienceOn ? "Ambience" :
         Settings.Default.Effects.IsNightModeOn ? "Night Mode" :
         Settings.Default.Effects.IsSpatialOn ? "Spatial" :
         Settings.Default.Effects.IsPitchOn ? "Pitch" : "Fidelity";
    private double EffectIntensity => Settings.Default.Effects.Is3DSurroundOn ? Settings.Default.Effects.SurroundValue :
         Settings.Default.Effects.IsAmbienceOn ? Settings.Default.Effects.AmbienceValue :
         Settings.Default.Effects.IsNightModeOn ? Settings.Default.Effects.NightModeValue :
         Settings.Default.Effects.IsSpatialOn ? Settings.Default.Effects.SpatialValue :
         Settings.Default.Effects.IsPitchOn ? Settings.Default.Effects.PitchValue : Settings.Default.Effects.FidelityValue;


    [RelayCommand]
    private async Task InstallDriver()
    {
        await InstallDriver(false);
    }

    public event EventHandler DriverInstallComplete;
    [ObservableProperty] private bool isDriverInstalling;
    [ObservableProperty] private bool isDriverInstComplete;
    private async Task InstallDriver(bool isupdate = false)
    {
        _fileLogger.RecordEvent(nameof(InstallDriver) + "()");
        analytics.RecordEvent(LogConstant.Event.InstallDriver);
        // The attempt counter is raised before installing, so failed attempts are counted too.
        Settings.DriverInstallAttempt++;

        // DriverInstallProcess is passed as a callback so the installer can switch
        // IsDriverInstalling on and off while it runs.
        var result = await _driverManager.InstallDriverAsync(DriverInstallProcess, isupdate);
        if (result)
        {
            Settings.WMIProperties.UpdateDriverVersion();
            IsDriverInstComplete = true;
            // Clearing the permission flag stops the constructor from starting another automatic
            // install.
            Settings.IsPermissionGranted = false;
            DriverInstallComplete?.Invoke(this, EventArgs.Empty);
        }
    }

    void DriverInstallProcess(bool isInstalling)
    {
        IsDriverInstalling = isInstalling;
    }

    internal void RaiseOnPropertyChanged()
    {
        OnPropertyChanged(nameof(Store));
        OnPropertyChanged(nameof(Store));
        OnPropertyChanged(nameof(TrialDayMessage));
        OnPropertyChanged(nameof(FirstScreenMessage));
        // License changes also affect the effect view, so its properties are raised as well.
        AudioEffectViewModel.RaiseOnPropertyChanged();
    }
}

/*
 * Keeps one effect-processing session between a virtual capture device and the user's real
 * playback device, and pushes saved effect and equalizer settings into it. Device, mute and system
 * session or power events come in through handlers that start, stop or restart the session, or
 * reapply settings. Each setter writes its value to EffectDefinition and, when a session exists,
 * to the live session as well, so values stay recorded while no session runs. StartBoomSession
 * replaces any old session and applies the full settings before calling Start. Outward events
 * report mute changes, device list changes and engine failures.
 */
using AudioEngine.Audio;
using Boom3D.Controls;
using Foundation.Core;
using JalnoZa.Logger;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Windows.Devices.Enumeration;

namespace Boom3D;

public class AudioEffectController : NotifyPropertyChanged, IDisposable
{
    public event EventHandler<bool> MuteStateChanged;
    public event EventHandler<IReadOnlyList<DeviceInformation>> UpdateDeviceList;
    public event EventHandler? EngineError;

    public bool IsMute => _deviceManager.Muted;
    /// <summary>
    /// True only when a default playback device exists and it is not a headphone; with no default
    /// device it is false.
    /// </summary>
    public bool IsHeadphoneRequired => _deviceManager.DefaultPlaybackDevice is not null && !_deviceManager.DefaultPlaybackDevice.IsHeadphone();

    /// <summary>
    /// Set to the capture-side device handed to the current session.
    /// </summary>
    private MMDevice _boomDevice;
    private BoomSession _session;

    public DeviceInformation? SelectedPlaybackDevice
    {
        // Finds the entry in PlaybackDevices whose Id matches the current default playback device.
        // Returns null when there is no default or no matching entry.
        get => _deviceManager?.PlaybackDevices?.FirstOrDefault(x => x.Id == _deviceManager?.DefaultPlaybackDevice?.Id);
        set
        {
            // Changes the system default playback device. If the manager then raises
            // SelectedDeviceChanged, OnSelectedDeviceChanged may restart the session.
            SetPlaybackDevice(value);
            OnPropertyChanged(nameof(SelectedPlaybackDevice));
        }
    }

    public BoomEffectDefinition EffectDefinition { get; } = new();
    public bool CanRestartEngine { get; set; } = true;

    readonly ILogger _fileLogger;
    private readonly AudioDeviceManager _deviceManager;
    private readonly IAnalytics analytics;

    public AudioEffectController(AudioDeviceManager deviceManager, IAnalytics analytics)
    {
        // The logger comes from the service locator, not from the constructor arguments.
        _fileLogger = ServiceProvider.Get<ILogger>();
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}()", null);
        _deviceManager = deviceManager;
        this.analytics = analytics;

        // Forwards the manager's mute change both as a property change, for bindings, and as
        // MuteStateChanged carrying the new value.
        _deviceManager.MuteChanged += (_, _) =>
        {
            _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(_deviceManager.MuteChanged)}()", IsMute);

            OnPropertyChanged(nameof(IsMute));
            MuteStateChanged?.Invoke(this, IsMute);
        };

        _deviceManager.DeviceListChanged += (s, e) =>
        {
            _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(_deviceManager.DeviceListChanged)}()", null);
            // Sends the sender from the manager's event, not this controller, along with the
            // manager's current playback list.
            UpdateDeviceList?.Invoke(s, _deviceManager.PlaybackDevices);
        };

        SystemEvents.SessionSwitch += OnSessionSwitch;
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        SystemEvents.SessionEnding += OnSessionEnding;

        deviceManager.SelectedDeviceChanged += OnSelectedDeviceChanged;
    }

    private void SetPlaybackDevice(DeviceInformation? device)
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(SetPlaybackDevice)}()", device?.Name);
        _deviceManager.DefaultPlaybackDevice = device;
    }

    void OnSelectedDeviceChanged(object sender, DeviceInformation e)
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(OnSelectedDeviceChanged)}()", CanRestartEngine);

        // Setting CanRestartEngine to false lets callers change the device without rebuilding the
        // session.
        if (CanRestartEngine)
            RestartBoomEngine();
    }

    void RestartBoomEngine()
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(RestartBoomEngine)}()", null);

        // StartBoomSession catches its own failures and returns false, so this catch mainly guards
        // StopBoomSession and anything they raise past their handlers.
        try
        {
            StopBoomSession();
            StartBoomSession();
        }
        catch (Exception e)
        {
            _fileLogger.RecordError($"{nameof(AudioEffectController)}.{nameof(RestartBoomEngine)}()", e);
            analytics.RecordError($"{nameof(AudioEffectController)}.{nameof(RestartBoomEngine)}()", e);
        }
    }

    void OnSessionEnding(object sender, SessionEndingEventArgs e)
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(OnSessionSwitch)}()", e.Reason);

        // Cancel is set back to false before returning, so the session end goes ahead after the
        // Boom device is released.
        e.Cancel = true;
        TurnOffBoom();
        e.Cancel = false;
    }

    void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(OnSessionSwitch)}()", e.Reason);

        // Connect and logon restart the session and reapply settings. Disconnect and logoff hand
        // output back to the default device. Any other reason, such as a lock or unlock, is
        // ignored.
        switch (e.Reason)
        {
            case SessionSwitchReason.ConsoleConnect:
            case SessionSwitchReason.RemoteConnect:
            case SessionSwitchReason.SessionLogon:
                TurnOnBoom();
                InitEffectAndEqualizer();
                break;

            case SessionSwitchReason.ConsoleDisconnect:
            case SessionSwitchReason.RemoteDisconnect:
            case SessionSwitchReason.SessionLogoff:
                TurnOffBoom();
                break;
        }
    }

    private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(OnPowerModeChanged)}()", e.Mode);

        switch (e.Mode)
        {
            // Only Resume is handled. It reapplies settings to whatever session exists and does
            // not restart the session.
            case PowerModes.Resume:
                InitEffectAndEqualizer();
                break;
        }
    }

    internal bool TurnOnBoom()
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(TurnOnBoom)}()", null);

        // The system is switched to the Boom device only after the session has started. A failed
        // start leaves the current default device in place.
        if (StartBoomSession())
        {
            _deviceManager.SwitchToBoom();
            return true;
        }
        return false;
    }

    public void TurnOffBoom()
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(TurnOffBoom)}()", null);

        // Output goes back to the default device first, then the session stops.
        _deviceManager.SwitchToDefault();
        StopBoomSession();
    }

    public void KillEngine()
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(KillEngine)}()", null);

        // Unlike TurnOffBoom, this also disposes the session and the device manager.
        _session?.Stop();
        _session?.Dispose();
        _session = null;

        _deviceManager?.SwitchToDefault();
        _deviceManager?.Dispose();
    }

    public bool StartBoomSession()
    {
        _fileLogger.RecordEvent($"{nameof(StartBoomSession)}()", Settings.Default.IsBoomAudioOn);

        // A session needs a Boom device that converts to an MMDevice and a default playback
        // device. Without them, the settings below only update EffectDefinition and any existing
        // session, and the method returns false.
        if (_deviceManager.BoomAudioDevice is not null
            && _deviceManager.DefaultPlaybackDevice is not null
            && _deviceManager.BoomAudioDevice?.ToMMDevice() is not null)
        {
            // The previous session is disposed before a new one is built, so only one session is
            // open at a time.
            _session?.Dispose();
            _session = null;
            try
            {
                _boomDevice = null;
                // _boomDevice is assigned inside the argument list, so it holds the same device
                // object passed to the session.
                _session = new BoomSession(_deviceManager.BoomAudioDevice?.Id.GetAudioId(),
                                                       _deviceManager.DefaultPlaybackDevice?.Id.GetAudioId(),
                                                       _boomDevice = _deviceManager.BoomAudioDevice?.ToMMDevice());
            }
            catch (EngineInitializationFailedException ex)
            {
                // Errors with this code return false without raising EngineError or logging. Every
                // other code is reported.
                if (ex.ErrorCode != 2004287480)
                {
                    EngineError?.Invoke(this, EventArgs.Empty);
                    _fileLogger.RecordError("_session = new " + ex.Message, ex);
                    analytics.RecordError("_session = new" + ex.Message, ex);
                }
                return false;
            }
            catch (Exception ex)
            {
                EngineError?.Invoke(this, EventArgs.Empty);
                _fileLogger.RecordError("_session = new " + ex.Message, ex);
                analytics.RecordError("_session = new" + ex.Message, ex);
                return false;
            }

            // Call it only when a new session is created.
            InitEffectAndEqualizer();
            try
            {
                _session.Start();
            }
            catch (EngineInitializationFailedException ex)
            {
                if (ex.ErrorCode != 2004287480)
                {
                    EngineError?.Invoke(this, EventArgs.Empty);
                    _fileLogger.RecordError("_session.Start(); " + ex.Message, ex);
                    analytics.RecordError("_session.Start(); " + ex.Message, ex);
                }
                return false;
            }
            catch (Exception ex)
            {
                EngineError?.Invoke(this, EventArgs.Empty);
                _fileLogger.RecordError("_session.Start(); " + ex.Message, ex);
                analytics.RecordError("_session.Start(); " + ex.Message, ex);
                return false;
            }

            // True only when both construction and Start succeeded.
            return true;
        }
        InitEffectAndEqualizer();
        return false;
    }

    internal void SetMute(bool isMute)
    {
        _deviceManager.Muted = isMute;
        // Raises MuteStateChanged with the requested value straight away rather than reading it
        // back from the manager.
        MuteStateChanged?.Invoke(this, isMute);
    }

    internal void InitEffectAndEqualizer()
    {
        _fileLogger.RecordEvent($"{nameof(InitEffectAndEqualizer)}()", Settings.Default.IsBoomAudioOn);

        // Order matters: the effect is set before the intensity, because InitIntensity picks its
        // value from CurrentEffect.
        SetPlaybackDeviceType((PlaybackDeviceType)Settings.Default.OutputDeviceTypeIndex);
        SetBufferCount(Settings.Default.Effects.BufferCount);
        SetEffect();
        InitIntensity();
        InitSpeakers();
        InitEqualizer();
    }

    void SetBufferCount(double bCount)
    {
        if (_session is not null)
            _session.BufferCount = (int)(bCount / 10);
    }

    /// <summary>
    /// Checked in a fixed priority order, so if several flags are on, the first wins; 3D surround
    /// beats ambience, for example. With none on, the result is Effect.None.
    /// </summary>
    static Effect CurrentEffect =>
        Settings.Default.Effects.Is3DSurroundOn ? Effect.Surround3D :
        Settings.Default.Effects.IsAmbienceOn ? Effect.Ambience :
        Settings.Default.Effects.IsNightModeOn ? Effect.NightMode :
        Settings.Default.Effects.IsSpatialOn ? Effect.Spatial :
        Settings.Default.Effects.IsFidelityOn ? Effect.Fidelity :
        Settings.Default.Effects.IsPitchOn ? Effect.Pitch :
        Effect.None;

    internal void SetEffect()
    {
        // Setting None first means the last write is a change from None whenever CurrentEffect is
        // not None.
        EffectDefinition.Effect = Effect.None;
        EffectDefinition.Effect = CurrentEffect;

        if (_session is not null)
        {
            _session.CurrentEffect = Effect.None;
            _session.CurrentEffect = CurrentEffect;
        }

        // Intensity follows the effect, so a new effect gets its own saved strength.
        InitIntensity();
    }

    internal void SetPlaybackDeviceType(PlaybackDeviceType playbackDeviceType)
    {
        EffectDefinition.OutputDeviceType = playbackDeviceType;
        if (_session is not null)
            _session.PlaybackDeviceType = playbackDeviceType;
    }

    internal void SetSpeakerVolume(SurroundSpeaker speakerId, int value)
    {
        // All six speaker flags are copied from settings into EffectDefinition, but only the given
        // speaker's volume is sent to the session.
        EffectDefinition.FrontLeftSpeakerEnabled = Settings.Default.Effects.IsLeftFrontOn;
        EffectDefinition.FrontRightSpeakerEnabled = Settings.Default.Effects.IsRightFrontOn;
        EffectDefinition.RearLeftSpeakerEnabled = Settings.Default.Effects.IsLeftSurroundOn;
        EffectDefinition.RearRightSpeakerEnabled = Settings.Default.Effects.IsRightSurroundOn;
        EffectDefinition.TweeterEnabled = Settings.Default.Effects.IsTweeterOn;
        EffectDefinition.Woofer = Settings.Default.Effects.IsWooferOn;

        _session?.SetSpeakerVolume(speakerId, value);
    }

    internal void SetBass(float value)
    {
        EffectDefinition.Bass = value;
        if (_session is not null)
            _session.Bass = value;
    }

    void InitIntensity()
    {
        double value = 0;
        // Each effect has its own saved value. Effect.None leaves the value at 0, so intensity is
        // cleared.
        switch (CurrentEffect)
        {
            case Effect.Ambience:
                value = Settings.Default.Effects.AmbienceValue;
                break;
            case Effect.Surround3D:
                value = Settings.Default.Effects.SurroundValue;
                break;
            case Effect.Fidelity:
                value = Settings.Default.Effects.FidelityValue;
                break;
            case Effect.NightMode:
                value = Settings.Default.Effects.NightModeValue;
                break;
            case Effect.Spatial:
                value = Settings.Default.Effects.SpatialValue;
                break;
            case Effect.Pitch:
                value = Settings.Default.Effects.PitchValue;
                break;
        }

        SetIntensity(value);
    }

    internal void Finish()
    {
        _fileLogger.RecordEvent($"{nameof(AudioEffectController)}.{nameof(Finish)}()", null);

        _deviceManager.SwitchToDefault();
        StopBoomSession();
    }

    void InitSpeakers()
    {
        // Speaker states and bass are applied only when 3D surround is on. Otherwise the session
        // keeps its earlier speaker settings.
        if (Settings.Default.Effects.Is3DSurroundOn)
        {
            SetSpeakerState(SurroundSpeaker.FrontLeft, Settings.Default.Effects.IsLeftFrontOn);
            SetSpeakerState(SurroundSpeaker.FrontRight, Settings.Default.Effects.IsRightFrontOn);
            SetSpeakerState(SurroundSpeaker.RearLeft, Settings.Default.Effects.IsLeftSurroundOn);
            SetSpeakerState(SurroundSpeaker.RearRight, Settings.Default.Effects.IsRightSurroundOn);
            SetSpeakerState(SurroundSpeaker.Tweeter, Settings.Default.Effects.IsTweeterOn);
            SetSpeakerState(SurroundSpeaker.Woofer, Settings.Default.Effects.IsWooferOn);

            SetBass((float)Settings.Default.Effects.BassValue);
        }
    }

    void SetSpeakerState(SurroundSpeaker speaker, bool value)
    {
        _session?.SetSpeakerVolume(speaker, ToSpeakerVolume(value));
    }

    static float ToSpeakerVolume(bool value)
    {
        // Maps the on/off flag to full volume (1) or silence (0).
        if (value is false)
            return 0;

        return 1;
    }

    internal void InitEqualizer()
    {
        // The enabled state is set before the gains, so gains go to a session whose equalizer
        // state is already current.
        ToggleEqualizerState();

        SetEqualizerEffect();
    }

    internal void SetEqualizerEffect()
    {
        // Nothing is sent when the equalizer is off or no preset is selected, which a negative
        // index marks. The previous gains stay in place.
        if (Settings.Default.Equalizer.IsEqualizerOn is false || Settings.Default.Equalizer.EqualizerSelectedIndex < 0)
        {
            return;
        }

        // Advanced mode uses 31 bands and the basic mode uses 10. The band values are fetched for
        // that count.
        int numBands = Settings.Default.Equalizer.IsAdvanced ? 31 : 10;

        // Runs synchronously on the WPF UI thread, so a caller on another thread blocks until the
        // gains are set.
        Application.Current.Dispatcher.Invoke(() =>
        {
            SetEqualizerGains(BoomEqualizer.GetBandValuesFor(numBands));
        });
        return;
    }

    internal void SetEqualizerGains(float[] gains)
    {
        EffectDefinition.EqualizerGains = gains;

        if (_session is not null)
            _session.EqualizerGains = gains;
    }

    void ToggleEqualizerState()
    {
        // The equalizer is on only when it is enabled in settings and Boom audio is on as a whole.
        SetEqualizerState(Settings.Default.Equalizer.IsEqualizerOn && Settings.Default.IsBoomAudioOn);
    }

    internal void SetEqualizerState(bool isEnabled)
    {
        EffectDefinition.EqualizerEnabled = isEnabled;

        if (_session is not null)
            _session.IsEqualizerEnabled = isEnabled;
    }

    internal void SetIntensity(double IntensityValue = 0)
    {
        // Narrowed to float for EffectDefinition and the session. The default argument of 0 turns
        // the effect off in strength.
        float intensity = (float)IntensityValue;

        EffectDefinition.Intensity = intensity;
        if (_session is not null)
            _session.Intensity = intensity;
    }

    internal void ResetEffects()
    {
        _fileLogger.RecordEvent($"{nameof(ResetEffects)}()", Settings.Default.IsBoomAudioOn);

        // Settings are left untouched, so ToggleEffects can later restore everything from them. On
        // the live session, bass is also set to zero, but EffectDefinition keeps its Bass value.
        EffectDefinition.Effect = Effect.None;
        EffectDefinition.EqualizerEnabled = false;

        if (_session is not null)
        {
            _session.CurrentEffect = Effect.None;
            _session.IsEqualizerEnabled = false;
            _session.Bass = 0;
        }
    }

    internal void StopBoomSession()
    {
        _fileLogger?.RecordEvent($"{nameof(StopBoomSession)}()", Settings.Default.IsBoomAudioOn);

        // The reference is dropped after Stop, so setters that check for null stop reaching this
        // session until a new one starts.
        _session?.Stop();
        _session = null;
    }

    internal void ToggleEffects()
    {
        // Turning Boom audio on reapplies every saved setting. Turning it off clears the effect,
        // equalizer and bass without stopping the session.
        bool isBoomOn = Settings.Default.IsBoomAudioOn;
        if (isBoomOn)
        {
            InitEffectAndEqualizer();
        }
        else
        {
            ResetEffects();
        }
    }

    public void Dispose()
    {
        // Disposal hands output back to the default device and stops the session, the same as
        // Finish.
        Finish();
    }
}

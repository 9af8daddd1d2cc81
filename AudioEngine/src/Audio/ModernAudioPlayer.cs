using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Core;
using Windows.Media.Playback;
using EventHandler = System.EventHandler;

namespace Audio;

/// <summary>
/// Audio player over the WinRT MediaPlayer, which can take audio effects and play to a chosen
/// device. Positions are in milliseconds, as in ExtendedAudioPlayer. The MediaPlayer events are
/// raised on its own threads; MediaPlaying comes once a second from a DispatcherTimer on the
/// thread that created the player.
/// </summary>
public partial class ModernAudioPlayer : ObservableObject, IModernAudioPlayer
{
    private readonly MediaPlayer _mediaPlayer;
    private readonly DispatcherTimer _timer;

    public event EventHandler MediaPlaying;
    public event TypedEventHandler<MediaPlayer, object> BufferingEnded;
    public event TypedEventHandler<MediaPlayer, object> BufferingStarted;
    public event TypedEventHandler<MediaPlayer, object> CurrentStateChanged;
    public event TypedEventHandler<MediaPlayer, object> MediaEnded;
    public event TypedEventHandler<MediaPlayer, MediaPlayerFailedEventArgs> MediaFailed;
    public event TypedEventHandler<MediaPlayer, object> MediaOpened;
    public event EventHandler NextButtonPressed;
    public event EventHandler PreviousButtonPressed;
    public event EventHandler PlayPauseButtonPressed;

    [ObservableProperty]
    private IPlayerData _PlayerData;

    public ModernAudioPlayer()
    {
        _mediaPlayer = new MediaPlayer();
        _mediaPlayer.MediaOpened += (s, e) => MediaOpened?.Invoke(s, e);
        _mediaPlayer.MediaEnded += (s, e) => MediaEnded?.Invoke(s, e);
        _mediaPlayer.MediaFailed += (s, e) => MediaFailed?.Invoke(s, e);
        _mediaPlayer.PlaybackSession.BufferingStarted += (s, e) => BufferingStarted?.Invoke(s.MediaPlayer, e);
        _mediaPlayer.PlaybackSession.BufferingEnded += (s, e) => BufferingEnded?.Invoke(s.MediaPlayer, e);
        _mediaPlayer.PlaybackSession.PlaybackStateChanged += (s, e) => CurrentStateChanged?.Invoke(s.MediaPlayer, e);

        // The system transport controls only report their buttons; the owner decides what to play,
        // so the player does not act on them itself.
        var commands = _mediaPlayer.CommandManager;
        commands.NextBehavior.EnablingRule = MediaCommandEnablingRule.Always;
        commands.PreviousBehavior.EnablingRule = MediaCommandEnablingRule.Always;
        commands.NextReceived += (s, e) => { e.Handled = true; NextButtonPressed?.Invoke(this, EventArgs.Empty); };
        commands.PreviousReceived += (s, e) => { e.Handled = true; PreviousButtonPressed?.Invoke(this, EventArgs.Empty); };
        commands.PlayReceived += (s, e) => { e.Handled = true; PlayPauseButtonPressed?.Invoke(this, EventArgs.Empty); };
        commands.PauseReceived += (s, e) => { e.Handled = true; PlayPauseButtonPressed?.Invoke(this, EventArgs.Empty); };

        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += Timer_Tick;
        _timer.Start();
    }

    public bool IsRealTimePlayback
    {
        get => _mediaPlayer.RealTimePlayback;
        set => _mediaPlayer.RealTimePlayback = value;
    }

    public bool EnableSystemTransportControls
    {
        get => _mediaPlayer.CommandManager.IsEnabled;
        set => _mediaPlayer.CommandManager.IsEnabled = value;
    }

    /// <summary>
    /// Null plays to the system default device.
    /// </summary>
    public DeviceInformation AudioDevice
    {
        get => _mediaPlayer.AudioDevice;
        set => _mediaPlayer.AudioDevice = value;
    }

    /// <summary>
    /// From 0 to 1.
    /// </summary>
    public double Volume
    {
        get => _mediaPlayer.Volume;
        set => _mediaPlayer.Volume = value;
    }

    public bool IsPlaying
    {
        get => _mediaPlayer.PlaybackSession.PlaybackState == MediaPlaybackState.Playing;
        set
        {
            if (value) { Play(); }
            else { Pause(); }
        }
    }

    /// <summary>
    /// When false, Resume opens the file at the position without playing it.
    /// </summary>
    public bool CanPlayOnResume { get; set; } = true;

    /// <summary>
    /// Plays the local file at the path; a missing file is ignored.
    /// </summary>
    public async Task Play(string path)
    {
        await PlayOrResume(path, 0, true);
    }

    public void Play()
    {
        _mediaPlayer.Play();
    }

    /// <summary>
    /// Keeps the position, so PlayerData.CurrentPosition stays where playback paused.
    /// </summary>
    public void Pause()
    {
        if (_mediaPlayer.PlaybackSession.CanPause)
        {
            _mediaPlayer.Pause();
        }
    }

    /// <summary>
    /// Closes the source and puts PlayerData.CurrentPosition back to zero, which is how callers
    /// tell a stopped stream from a paused one.
    /// </summary>
    public void Stop()
    {
        _mediaPlayer.Pause();
        _mediaPlayer.Source = null;
        if (PlayerData != null)
        {
            PlayerData.CurrentPosition = TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Fire-and-forget, like ExtendedAudioPlayer.Resume; the position is in milliseconds.
    /// </summary>
    public void Resume(string path, double position)
    {
        _ = PlayOrResume(path, position, CanPlayOnResume);
    }

    public void Seek(double position)
    {
        if (_mediaPlayer.Source != null)
        {
            _mediaPlayer.PlaybackSession.Position = TimeSpan.FromMilliseconds(position);
        }
    }

    /// <summary>
    /// Opens and plays a URL, keeping the current PlayerData. Null or empty URLs are ignored.
    /// </summary>
    public void Stream(string url)
    {
        if (string.IsNullOrEmpty(url)) { return; }
        Open(url, TimeSpan.Zero, true);
    }

    /// <summary>
    /// With play false the data is stored and nothing is opened.
    /// </summary>
    public void Stream(IPlayerData playerData, bool play = true)
    {
        if (string.IsNullOrEmpty(playerData?.Source)) { return; }

        PlayerData = playerData;

        if (play) { Open(playerData.Source, TimeSpan.Zero, true); }
    }

    /// <summary>
    /// Stops playback and forgets the loaded file.
    /// </summary>
    public void ResetModernPlayer()
    {
        Stop();
        PlayerData = null;
    }

    public void AddAudioEffect(string classId, bool isOptional, IPropertySet properties)
    {
        _mediaPlayer.AddAudioEffect(classId, isOptional, properties);
    }

    private async Task PlayOrResume(string path, double position, bool play)
    {
        try
        {
            if (File.Exists(path) is false) { return; }

            var info = await AudioFileInfoManager.GetInfo(path);
            var start = TimeSpan.FromMilliseconds(position);
            info.CurrentPosition = start;
            PlayerData = info;
            Open(path, start, play);
        }
        catch (Exception)
        {
        }
    }

    private void Open(string source, TimeSpan start, bool play)
    {
        try
        {
            _mediaPlayer.Source = new MediaPlaybackItem(MediaSource.CreateFromUri(new Uri(source)), start);
            if (play) { _mediaPlayer.Play(); }
        }
        catch (Exception)
        {
        }
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        // Reported only while playing and with data to report into.
        if (PlayerData is null || _mediaPlayer.PlaybackSession.PlaybackState != MediaPlaybackState.Playing)
        {
            return;
        }

        PlayerData.CurrentPosition = _mediaPlayer.PlaybackSession.Position;
        MediaPlaying?.Invoke(this, EventArgs.Empty);
    }
}

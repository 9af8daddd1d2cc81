using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;

namespace Audio
{
    /// <summary>
    /// some extended to the base IClassicAudioPlayer interface
    /// </summary>
    public interface IClassicAudioPlayer : IAudioPlayer
    {
        event EventHandler<MediaScriptCommandEventArgs> ScriptCommand;
    
        event EventHandler BufferingStarted;

        event EventHandler MediaEnded;

        event EventHandler MediaOpened;

        event EventHandler MediaPlaying;

        event EventHandler<ExceptionEventArgs> MediaFailed;

        event EventHandler BufferingEnded;
    }

    /// <summary>
    /// base audio player service
    /// </summary>
    public partial class ExtendedAudioPlayer : ObservableObject, IClassicAudioPlayer
    {
        private readonly MediaPlayer _mediaPlayer;
        private readonly DispatcherTimer _timer;

        private bool _isPlaying;

        /// <summary>
        /// media player events
        /// </summary>
        public event EventHandler BufferingStarted;

        public event EventHandler MediaEnded;

        public event EventHandler MediaOpened;

        public event EventHandler MediaPlaying;

        public event EventHandler<ExceptionEventArgs> MediaFailed;

        public event EventHandler BufferingEnded;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is playing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is playing; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                if (!value) { Pause(); }
                else
                {
                    Play();
                }

                _isPlaying = value;
            }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        public double Volume
        {
            // Without a player this reports 1. MediaPlayer volume runs from 0 to 1.
            get => _mediaPlayer?.Volume ?? 1;
            set
            {
                if (_mediaPlayer is null) return;
                _mediaPlayer.Volume = value;
            }
        }

        [ObservableProperty]
        private IPlayerData _PlayerData;

        /// <summary>
        /// Gets or sets a value indicating whether the player can resume from position it was when it was paused previously.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can play from paused position; otherwise, <c>false</c>.
        /// </value>
        public bool CanPlayOnResume { get; set; } = true;

        public event EventHandler<MediaScriptCommandEventArgs> ScriptCommand = delegate { };

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedAudioPlayer"/> class.
        /// </summary>
        public ExtendedAudioPlayer()
        {
            _mediaPlayer = new MediaPlayer();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += Timer_Tick;
            // The player handles its own MediaPlaying event. Each timer tick therefore copies the
            // current position into PlayerData once a second and marks the player as playing.
            MediaPlaying += AudioPlayer_MediaPlaying;
            _mediaPlayer.MediaOpened += MediaPlayer_MediaOpened;
            _mediaPlayer.MediaEnded += MediaPlayer_MediaEnded;
            _mediaPlayer.MediaFailed += MediaPlayer_MediaFailed;
            _mediaPlayer.BufferingStarted += MediaPlayer_BufferingStarted;
            _mediaPlayer.BufferingEnded += MediaPlayer_BufferingEnded;
        }



        private void MediaPlayer_BufferingStarted(object sender, EventArgs e)
        {
            BufferingStarted?.Invoke(sender, e);
        }
        private void MediaPlayer_BufferingEnded(object sender, EventArgs e)
        {
            BufferingEnded?.Invoke(sender, e);
        }
        private void Timer_Tick(object sender, object e)
        {
            // DispatcherTimer raises Tick on the dispatcher thread that created this instance.
            // MediaPlaying handlers and PlayerData updates therefore run on that thread.
            MediaPlaying?.Invoke(sender, EventArgs.Empty);
        }

        private void AudioPlayer_MediaPlaying(object sender, object e)
        {
            // Any tick counts as playing, since the timer is stopped on pause, stop, end and
            // failure.
            _isPlaying = true;
            if (_mediaPlayer is null) { return; }

            if (PlayerData != null)
            {
                PlayerData.CurrentPosition = _mediaPlayer.Position;
            }
        }

        private void MediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
            // Position reporting stops on failure, and _isPlaying is cleared before subscribers
            // are notified, so they see the stopped state.
            StopAndDisposeTimer();
            _isPlaying = false;
            MediaFailed?.Invoke(sender, e);
        }

        private void StopAndDisposeTimer()
        {
            _timer?.Stop();
        }

        private void MediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            // Position reporting stops at the end of the media, and _isPlaying is cleared before
            // MediaEnded is raised.
            StopAndDisposeTimer();
            _isPlaying = false;
            MediaEnded?.Invoke(sender, e);
        }

        private void MediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            _timer?.Start();
            MediaOpened?.Invoke(sender, e);
        }

        /// <summary>
        /// Plays the file at the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        public async Task Play(string path)
        {
            await PlayOrResume(path, 0, true);
        }

        /// <summary>
        /// Pauses this instance.
        /// </summary>
        public void Pause()
        {
            // Some sources, such as certain live streams, report CanPause as false. Pause is then
            // ignored and playback continues.
            if (_mediaPlayer is not null && _mediaPlayer.CanPause is true)
            {
                _mediaPlayer?.Pause();
                _timer?.Stop();
                _isPlaying = false;
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            _mediaPlayer?.Stop();
            _timer?.Stop();
            _isPlaying = false;
            // Close releases the opened media. After Stop, the parameterless Play has nothing to
            // play until a source is opened again.
            _mediaPlayer?.Close();
        }

        /// <summary>
        /// Resumes the specified path from the specified position.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="position">The position to resume from.</param>
        public void Resume(string path, double position)
        {
            // This is fire-and-forget. PlayOrResume catches its own exceptions, so none surface
            // here. The position may be applied after this method has returned.
            _ = PlayOrResume(path, position, CanPlayOnResume);
        }

        /// <summary>
        /// Plays or resumes if it should play on resume the specified path.
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="position">The position to resume from.</param>
        /// <param name="play">If true, then the media should play, otherwise it should resume from specified position</param>
        private async Task PlayOrResume(string path, double position = 0, bool play = true)
        {
            try
            {
                // A missing local file is ignored silently and nothing is opened. URLs have to go
                // through Stream, because File.Exists is false for them.
                if (System.IO.File.Exists(path) is false) { return; }
                OpenAndPlay(path, play);

                // The await lets playback start before the file info is read. PlayerData may still
                // hold the previous track's data until this call completes.
                var info = await AudioFileInfoManager.GetInfo(path);
                SetPlayerData(info);
                
                if (PlayerData != null && _mediaPlayer != null)
                {
                    // The position argument is in milliseconds, so 90000 seeks to 1:30. It is
                    // applied only after GetInfo finishes and PlayerData has been replaced, so the
                    // new data starts at the requested position rather than at the old one.
                    PlayerData.CurrentPosition = _mediaPlayer.Position = TimeSpan.FromMilliseconds(position);
                }
            }
            catch (Exception _)
            {
                _isPlaying = false;
            }
        }

        private void OpenAndPlay(string path, bool play = true)
        {
            try
            {
                _mediaPlayer?.Open(new (path));
                // The timer is started here as well as on MediaOpened, so position reporting also
                // begins for sources that are still opening or buffering.
                if (_timer.IsEnabled is false)
                {
                    _timer?.Start();
                }

                // With play false the source is only opened and left at its start, which is how
                // Resume behaves when CanPlayOnResume is false.
                if (play) _mediaPlayer?.Play();
            }
            catch (Exception _)
            {
                _isPlaying = false;
            }
        }

        /// <summary>
        /// Set media player position to the specified (position)
        /// </summary>
        /// <param name="position">The position to seek to.</param>
        public void Seek(double position)
        {
            if (_isPlaying is true && _mediaPlayer is not null)
            {
                _mediaPlayer.Position = TimeSpan.FromMilliseconds(position);
            }
        }

        /// <summary>
        /// Plays the current source.
        /// </summary>
        public void Play()
        {
            _mediaPlayer?.Play();
            if (_mediaPlayer?.Source is not null) { _timer?.Start(); }
        }

        /// <summary>
        /// Stream the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        public void Stream(string url)
        {
            // Null or empty URLs are ignored, leaving the current source playing.
            if(string.IsNullOrEmpty(url)) { return; }
            OpenAndPlay(url);
        }

        private void SetPlayerData(IPlayerData playerData)
        {
            PlayerData = playerData;
        }

        /// <summary>
        /// Stream the source of the specified player data.
        /// </summary>
        /// <param name="playerData">The player data holding the source.</param>
        /// <param name="play">If true, the source is opened and played.</param>
        public void Stream(IPlayerData playerData, bool play = true)
        {
            // A null playerData or an empty Source leaves everything unchanged. With play false,
            // the data is stored but nothing is opened.
            if (string.IsNullOrEmpty(playerData?.Source)) { return; }

            PlayerData = playerData;

            if (play) { OpenAndPlay(playerData.Source, play); }
        }
    }
}

/*
 * Runs the onboarding intro. A video element shows the clip while a separate audio player plays
 * the same file through an effect chain, and a one-second timer changes that chain's settings at
 * fixed points in the clip. A single button toggles between skipping and replaying, and when
 * playback ends or is skipped the effect is switched off and the start button appears. Device
 * changes are forwarded to the player and the effect controller until the user moves on, which
 * unhooks them, releases the player and opens a thank-you web page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Timers;
using Boom3D.Helpers;
using System.IO;
using Foundation.Core;
using JalnoZa.Logger;
using Windows.Media.Capture;
using Boom3D.Controls;
using AudioEngine.Audio;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using Windows.Devices.Enumeration;
using Boom3D.Pages;

namespace Boom3D.Views.OnBoardViews
{
    /// <summary>
    /// Interaction logic for OnboardVideoView.xaml
    /// </summary>
    public partial class OnboardVideoView : BasePage
    {
        /// <summary>
        /// Created in Page_Loaded and started by Play, so Play must not run before the page has
        /// loaded.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer VideoTimer;
        private AudioDeviceManager _deviceManager;
        private AudioEffectController audioEffectController;
        private IAnalytics _analyticsLogger;
        /// <summary>
        /// Effect settings whose properties are handed to the audio player's effect. The timer
        /// edits them during playback, and they are set to null once the user leaves the page.
        /// </summary>
        private BoomEffectDefinition _audioEffects;
        private Audio.ModernAudioPlayer _audioPlayer;

        public OnboardVideoView()
        {
            InitializeComponent();
            ServiceProvider.Get<ILogger>().RecordEvent("OnboardVideoView()");
            _analyticsLogger = ServiceProvider.Get<IAnalytics>();
            _deviceManager = ServiceProvider.Get<AudioDeviceManager>();
            audioEffectController = ServiceProvider.Get<AudioEffectController>();
            // Engine restarts are held off for the whole intro and allowed again only in
            // StartBooming_Click.
            audioEffectController.CanRestartEngine = false;
            _audioEffects = new BoomEffectDefinition();
            // Plays the clip's sound on the current default playback device with system media
            // controls turned off, while the video element shows the picture.
            _audioPlayer = new Audio.ModernAudioPlayer
            {
                IsRealTimePlayback = true,
                EnableSystemTransportControls = false,
                AudioDevice = _deviceManager.DefaultPlaybackDevice
            };
            _audioPlayer.AddAudioEffect(_audioEffects.ActivatableClassId, false, _audioEffects.Properties);
            _deviceManager.DefaultDeviceChanged += OnDefaultDeviceChanged;
            _deviceManager.SelectedDeviceChanged += OnSelectedDeviceChanged;
            _analyticsLogger.RecordEvent(LogConstant.Event.OnboardingScreen);
        }

        private void OnSelectedDeviceChanged(object? sender, Windows.Devices.Enumeration.DeviceInformation? e)
        {
            if (e != null)
            {
                _audioPlayer.AudioDevice = e;
            }
        }

        private void OnDefaultDeviceChanged(object? sender, Windows.Devices.Enumeration.DeviceInformation? device)
        {
            if (device == null)
            {
                return;
            }

            // A new default is passed on only when it differs from the device matched by
            // BoomAudioDevice, so switching to that device leaves the controller's selection
            // unchanged.
            if (_deviceManager.BoomAudioDevice?.Id != device.Id)
            {
                audioEffectController.SelectedPlaybackDevice = device;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            VideoTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            VideoTimer.Tick += VideoTimer_Tick;
            VideoPlayer.MediaOpened += VideoPlayer_MediaOpened;
            VideoPlayer.MediaEnded += VideoPlayer_MediaEnded;
            VideoPlayer.MediaFailed += VideoPlayer_MediaFailed;
            Play();
            // Removing the previous journal entry keeps Back from returning to the page that
            // navigated here.
            if (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }

        private void VideoPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // If the clip cannot be opened, the skip button disappears and the start button is
            // shown at once so the user can still move on.
            SkipReplayButton.Visibility = Visibility.Hidden;
            StartBooming.Visibility = Visibility.Visible;
            StartBoomingImg.Visibility = Visibility.Visible;
        }

        private void VideoTimer_Tick(object sender, EventArgs e)
        {
            // Seconds is only the seconds part of the position, checked once per tick. At 3 s the
            // music effect and equalizer start on the front-left speaker alone, 7 s adds front
            // right, 10 s adds tweeter and woofer, 13 s removes effect and equalizer, 17 s
            // restores them, and 26 s adds both rear speakers.
            switch (VideoPlayer.Position.Seconds)
            {
                case 3:
                    _audioEffects.OutputDeviceType = PlaybackDeviceType.Speaker;
                    _audioEffects.Effect = AudioEngine.Audio.Effect.Music;
                    _audioEffects.Intensity = 1;
                    _audioEffects.EqualizerEnabled = true;
                    _audioEffects.EqualizerGains = Presets.GetAdvanced(1);
                    _audioEffects.FrontLeftSpeakerEnabled = true;
                    _audioEffects.FrontRightSpeakerEnabled = false;
                    _audioEffects.TweeterEnabled = false;
                    _audioEffects.Woofer = false;
                    _audioEffects.RearLeftSpeakerEnabled = false;
                    _audioEffects.RearRightSpeakerEnabled = false;
                    break;

                case 7:
                    _audioEffects.FrontRightSpeakerEnabled = true;
                    break;

                case 10:
                    _audioEffects.TweeterEnabled = true;
                    _audioEffects.Woofer = true;
                    break;

                case 13:
                    _audioEffects.Effect = AudioEngine.Audio.Effect.None;
                    _audioEffects.EqualizerEnabled = false;
                    break;

                case 17:
                    _audioEffects.Effect = AudioEngine.Audio.Effect.Music;
                    _audioEffects.Intensity = 1;
                    _audioEffects.EqualizerEnabled = true;
                    _audioEffects.EqualizerGains = Presets.GetAdvanced(1);
                    break;

                case 26:
                    _audioEffects.RearLeftSpeakerEnabled = true;
                    _audioEffects.RearRightSpeakerEnabled = true;
                    break;
            }
        }

        private void Play()
        {
            // Both players load the same file: the audio one through string concatenation and the
            // video one through Path.Combine. Resetting Position to zero makes a replay start from
            // the beginning.
            _audioPlayer?.Play(ServiceProvider.AppDir + "\\Media\\Boom3D.mp4");
            StartBooming.Visibility = Visibility.Hidden;
            SkipReplayButton.Content = Loc.LocStrings.SkipIntroText;
            VideoPlayer.Source = new Uri(Path.Combine(ServiceProvider.AppDir, "Media", "Boom3D.mp4"));
            VideoPlayer.Position = TimeSpan.Zero;
            VideoTimer.Start();
            VideoPlayer.Play();
            // Removing the replay handler before adding the skip handler keeps the button from
            // running both handlers, or one twice. Skip does the reverse swap.
            SkipReplayButton.Click -= ReplayButton_Click;
            SkipReplayButton.Click += SkipButton_Click;
        }
        private void VideoPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            Skip();
        }

        private void Skip()
        {
            // Each step is wrapped separately, so a failure while stopping the timer does not
            // prevent the audio pause or the UI switch below.
            try
            {
                VideoTimer.Stop();
            }
            catch (System.Exception)
            {
            }
            try
            {
                _audioPlayer?.Pause();
            }
            catch (System.Exception)
            {
            }

            // The effect settings can be null after StartBooming_Click has run.
            if (_audioEffects != null)
            {
                _audioEffects.Effect = AudioEngine.Audio.Effect.None;
                _audioEffects.EqualizerEnabled = false;
            }

            StartBooming.Visibility = Visibility.Visible;
            SkipReplayButton.Content = Loc.LocStrings.ReplayText;
            SkipReplayButton.Click -= SkipButton_Click;
            SkipReplayButton.Click += ReplayButton_Click;
        }

        private void ReplayButton_Click(object sender, RoutedEventArgs e)
        {
            _analyticsLogger.RecordEvent(LogConstant.Event.OnboardingReplay);
            Play();
        }

        private void VideoPlayer_MediaOpened(object? sender, RoutedEventArgs e)
        {
            if (_audioPlayer == null)
            {
                return;
            }

            try
            {
                // Aligns the audio player with the video's current position, in milliseconds, when
                // the video opens.
                _audioPlayer.Seek(VideoPlayer.Position.TotalMilliseconds);
            }
            catch (System.Exception)
            {
            }
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            // When the duration is known, the video jumps to its end and the skip is logged with
            // the player's position in seconds. Otherwise only Skip runs.
            if (VideoPlayer.NaturalDuration.HasTimeSpan)
            {
                VideoTimer.Stop();
                _audioPlayer.Pause();
                VideoPlayer.Position = VideoPlayer.NaturalDuration.TimeSpan;

                var props = new Dictionary<string, object>
                {
                    { LogConstant.Property.OnboardingSkipVideoTime, VideoPlayer.Position.TotalSeconds }
                };
                _analyticsLogger.RecordEvent(LogConstant.Event.OnboardingSkip, props);
            }
            Skip();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.DragMove();
        }

        private void StartBooming_Click(object sender, RoutedEventArgs args)
        {

            // Unhooking first stops device events from reaching a player that is about to be
            // released.
            _deviceManager.DefaultDeviceChanged -= OnDefaultDeviceChanged;
            _deviceManager.SelectedDeviceChanged -= OnSelectedDeviceChanged;
            _audioPlayer?.Pause();
            VideoTimer?.Stop();
            this._audioPlayer = null;
            this._audioEffects = null;
            _analyticsLogger.RecordEvent(LogConstant.Event.StartBoomin);
            audioEffectController.CanRestartEngine = true;
            // After navigating to the main page, a thank-you page opens in the default browser
            // with the system language code, vendor and device ID as query values.
            NavigationService.Navigate(new MainPage());

            var languageCode = App.SystemLanguageCode;
            string url = $"https://www.audiovendor.example/boom/thankyou-install-windows.php?lang={languageCode}&reseller={Settings.Default.Vendor}&dvid={Settings.Default.DeviceID}";
            Helpers.LibraryHelper.StartDefaultBrowser(url);
        }
    }
}

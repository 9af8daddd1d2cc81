/*
 * Extends IAudioPlayer for a Windows.Media.Playback MediaPlayer. It adds player events typed with
 * the MediaPlayer sender, a chosen output device, transport button events and effect registration.
 */
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Core;
using Windows.Media.Playback;
using EventHandler = System.EventHandler;

namespace Audio;

public interface IModernAudioPlayer : IAudioPlayer
{
    /// <summary>
    /// Presumably maps to MediaPlayer's RealTimePlayback mode.
    /// </summary>
    bool IsRealTimePlayback { get; set; }
    DeviceInformation AudioDevice { get; set; }

    event EventHandler MediaPlaying;
    event TypedEventHandler<MediaPlayer, object> BufferingEnded;
    event TypedEventHandler<MediaPlayer, object> BufferingStarted;
    event TypedEventHandler<MediaPlayer, object> CurrentStateChanged;
    event TypedEventHandler<MediaPlayer, object> MediaEnded;
    event TypedEventHandler<MediaPlayer, MediaPlayerFailedEventArgs> MediaFailed;
    event TypedEventHandler<MediaPlayer, object> MediaOpened;
    event EventHandler NextButtonPressed;
    event EventHandler PreviousButtonPressed;
    event EventHandler PlayPauseButtonPressed;

    void ResetModernPlayer();
    /// <summary>
    /// Mirrors MediaPlayer.AddAudioEffect: an activatable class id, whether playback may go on if
    /// the effect fails to load, and its configuration set.
    /// </summary>
    void AddAudioEffect(string classId, bool isOptional, IPropertySet properties);
}

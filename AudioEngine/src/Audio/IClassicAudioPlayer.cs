/*
 * Extends IAudioPlayer with lifecycle, buffering and failure events that use System.Windows.Media
 * argument types. The alias fixes EventHandler to System.EventHandler.
 */
using System;
using System.Windows.Media;
using EventHandler = System.EventHandler;

namespace Audio;

public interface IClassicAudioPlayer : IAudioPlayer
{
    event EventHandler BufferingStarted;
    event EventHandler MediaEnded;
    event EventHandler MediaOpened;
    event EventHandler MediaPlaying;
    event EventHandler<ExceptionEventArgs> MediaFailed;
    event EventHandler<MediaScriptCommandEventArgs> ScriptCommand;
    event EventHandler BufferingEnded;
}

/*
 * Defines the layered contracts for audio items and players. Metadata is extended by player data
 * with a current position, and then by a full audio file with tag fields and change notification.
 * IAudioPlayer works on IPlayerData for streaming.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Audio;

public interface IAudioFileMetaData
{
    TimeSpan AudioDuration { get; set; }
    string Description { get; set; }
    int Id { get; set; }
    string Source { get; set; }
    string Title { get; set; }
    /// <summary>
    /// Raw image bytes as read from the file's tags.
    /// </summary>
    byte[] AlbumArt{ get; set; }
}

public interface IAudioPlayer
{
    IPlayerData PlayerData { get; }

    double Volume { get; set; }
    bool IsPlaying { get; set; }
    bool CanPlayOnResume { get; set; }

    Task Play(string path);
    void Stream(string url);
    /// <summary>
    /// Passing false loads the item without starting playback.
    /// </summary>
    void Stream(IPlayerData playerData, bool play = true);
    void Play();
    void Pause();
    void Stop();
    void Resume(string path, double position);
    void Seek(double position);
}

public interface IPlayerData : IAudioFileMetaData
{
    TimeSpan CurrentPosition { get; set; }
}

public interface IAudioFile : IPlayerData, IAudioFileMetaData, INotifyPropertyChanged
{
    string Artist { get; set; }
    string Comments { get; set; }
    string Year { get; set; }
    string Album { get; set; }
}

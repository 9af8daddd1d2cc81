using System;
using System.Runtime.InteropServices;
using AudioEngine.Audio.Interfaces;
using NAudio.CoreAudioApi;

namespace AudioEngine.Audio;

/// <summary>
/// One native engine session: the sound played to the Boom device is processed with the current
/// settings and played on the output device. Each setter goes straight to the native session.
/// </summary>
public class BoomSession : IDisposable
{
    private IBoomSession _session;
    private MMDevice _boomDevice;

    /// <summary>
    /// Throws EngineInitializationFailedException when the engine reports a non-zero status. The
    /// session holds the Boom device until it is disposed.
    /// </summary>
    public BoomSession(string inputDeviceId, string outputDeviceId, MMDevice boomDevice)
        : this(Create(inputDeviceId, outputDeviceId), boomDevice)
    {
    }

    internal BoomSession(IBoomSession session, MMDevice boomDevice)
    {
        _session = session;
        _boomDevice = boomDevice;
    }

    /// <summary>
    /// The native status of the buffer count is not checked; the engine keeps its previous count.
    /// </summary>
    public int BufferCount
    {
        get;
        set { field = value; _session.SetAudioBufferCount(value); }
    }

    public Effect CurrentEffect
    {
        get;
        set { field = value; _session.SetEffect((int)value); }
    }

    public PlaybackDeviceType PlaybackDeviceType
    {
        get;
        set { field = value; _session.SetOutputDeviceType((int)value); }
    }

    public float Bass
    {
        get;
        set { field = value; _session.SetBass(value); }
    }

    /// <summary>
    /// All the bands given are sent, 10 or 31.
    /// </summary>
    public float[] EqualizerGains
    {
        get;
        set { field = value; _session.SetEqualizerGains(value, value.Length); }
    }

    public bool IsEqualizerEnabled
    {
        get;
        set { field = value; _session.EnableEqualizer(value); }
    }

    public float Intensity
    {
        get;
        set { field = value; _session.SetEffectIntensity(value); }
    }

    public void Start()
    {
        int status = _session.Start();
        if (status != 0)
        {
            throw new EngineInitializationFailedException(status);
        }
    }

    public void Stop()
    {
        _session.Stop();
    }

    public void SetSpeakerVolume(SurroundSpeaker speaker, float volume)
    {
        _session.Set3DSpeakerVolume((int)speaker, volume);
    }

    public void Dispose()
    {
        if (_session is not null && Marshal.IsComObject(_session))
        {
            Marshal.ReleaseComObject(_session);
        }
        _session = null;
        _boomDevice?.Dispose();
        _boomDevice = null;
        GC.SuppressFinalize(this);
    }

    private static IBoomSession Create(string inputDeviceId, string outputDeviceId)
    {
        int status = BoomEngine.CreateSession(inputDeviceId, outputDeviceId, out IBoomSession session);
        if (status != 0)
        {
            throw new EngineInitializationFailedException(status);
        }
        return session;
    }
}

/// <summary>
/// The engine could not create or start a session; ErrorCode is the native status.
/// </summary>
public class EngineInitializationFailedException : Exception
{
    public EngineInitializationFailedException(int errorCode)
        : base($"The audio engine failed to initialize (status {errorCode}).")
    {
        ErrorCode = errorCode;
    }

    public int ErrorCode { get; }
}

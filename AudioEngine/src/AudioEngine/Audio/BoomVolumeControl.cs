using System;
using NAudio.CoreAudioApi;

namespace AudioEngine.Audio;

/// <summary>
/// Volume and mute while the Boom device is the system default. The Boom endpoint is what the
/// system keys and mixer change, and the engine plays its sound on the output device, so the Boom
/// endpoint's volume and mute are mirrored onto the output device.
/// </summary>
public class BoomVolumeControl : IVolumeControl, IDisposable
{
    private readonly SystemVolumeControl _boomVolumeControl;
    private readonly AudioEndpointVolume _outputVolumeControl;

    public event EventHandler<bool> MuteChanged;
    public event EventHandler<float> VolumeChanged;

    public BoomVolumeControl(MMDevice boom, MMDevice output)
    {
        _boomVolumeControl = new SystemVolumeControl(boom);
        _outputVolumeControl = output.AudioEndpointVolume;
        // The output device starts at the Boom endpoint's level.
        _outputVolumeControl.MasterVolumeLevelScalar = _boomVolumeControl.Volume;
        _outputVolumeControl.Mute = _boomVolumeControl.IsMuted;
        _boomVolumeControl.VolumeChanged += BoomVolumeControl_VolumeChanged;
        _boomVolumeControl.MuteChanged += BoomVolumeControl_MuteChanged;
    }

    public float Volume
    {
        get => _boomVolumeControl.Volume;
        set => _boomVolumeControl.Volume = value;
    }

    public bool IsMuted
    {
        get => _boomVolumeControl.IsMuted;
        set => _boomVolumeControl.IsMuted = value;
    }

    public void Dispose()
    {
        _boomVolumeControl.VolumeChanged -= BoomVolumeControl_VolumeChanged;
        _boomVolumeControl.MuteChanged -= BoomVolumeControl_MuteChanged;
        _boomVolumeControl.Dispose();
    }

    private void BoomVolumeControl_VolumeChanged(object sender, float volume)
    {
        _outputVolumeControl.MasterVolumeLevelScalar = volume;
        VolumeChanged?.Invoke(this, volume);
    }

    private void BoomVolumeControl_MuteChanged(object sender, bool mute)
    {
        _outputVolumeControl.Mute = mute;
        MuteChanged?.Invoke(this, mute);
    }
}

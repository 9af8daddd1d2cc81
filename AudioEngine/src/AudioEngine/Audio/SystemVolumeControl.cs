/*
 * Mirrors the master volume and mute state of one audio endpoint. It caches both values and raises
 * change events whether a value is set locally or changed by the system. Endpoint notifications
 * are posted to the synchronization context captured at construction. They are then applied
 * through the same property setters, so both paths share one change check.
 */
using System;
using System.Threading;
using AudioEngine.Extensions;
using NAudio.CoreAudioApi;

namespace AudioEngine.Audio;

public class SystemVolumeControl : IVolumeControl, IDisposable
{
    private readonly AudioEndpointVolume _sourceVolumeControl;
    private readonly SynchronizationContext _syncContext;
    private float _volume;
    private bool _mute;

    public event EventHandler<bool> MuteChanged;
    public event EventHandler<float> VolumeChanged;

    public SystemVolumeControl(MMDevice source)
    {
        _sourceVolumeControl = source.AudioEndpointVolume;
        _syncContext = SynchronizationContext.Current;
        _mute = _sourceVolumeControl.Mute;
        _volume = _sourceVolumeControl.MasterVolumeLevelScalar;
        _sourceVolumeControl.OnVolumeNotification += Source_OnVolumeNotification;
    }

    public float Volume
    {
        get => _volume;
        set
        {
            // A new value whose ToPercent equals that of the cached value is ignored: it is
            // neither written to the endpoint nor reported.
            if (_volume.ToPercent() != value.ToPercent())
            {
                _volume = value;
                _sourceVolumeControl.MasterVolumeLevelScalar = value;
                VolumeChanged?.Invoke(this, _volume);
            }
        }
    }

    public bool IsMuted
    {
        get => _mute;
        set
        {
            if (_mute != value)
            {
                _mute = value;
                _sourceVolumeControl.Mute = value;
                MuteChanged?.Invoke(this, _mute);
            }
        }
    }

    public void Dispose()
    {
        _sourceVolumeControl.OnVolumeNotification -= Source_OnVolumeNotification;
    }

    private void Source_OnVolumeNotification(AudioVolumeNotificationData data)
    {
        // If the constructor ran without a current synchronization context, _syncContext is null
        // and endpoint notifications are dropped.
        _syncContext?.Post(_ =>
        {
            IsMuted = _sourceVolumeControl.Mute;
            Volume = _sourceVolumeControl.MasterVolumeLevelScalar;
        }, this);
    }
}

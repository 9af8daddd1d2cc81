/*
 * Volume and mute state of an endpoint, with events raised on change.
 */
using System;

namespace AudioEngine.Audio;

interface IVolumeControl : IDisposable
{
    float Volume { get; set; }
    bool IsMuted { get; set; }
    event EventHandler<bool> MuteChanged;
    event EventHandler<float> VolumeChanged;
}

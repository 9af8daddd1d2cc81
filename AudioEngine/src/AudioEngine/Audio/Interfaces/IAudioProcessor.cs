/*
 * Declares the COM interface of the native in-process audio processor. A caller feeds it float
 * sample buffers and sets the same effect, equalizer and speaker parameters that a session takes.
 */
using System.Runtime.InteropServices;

namespace AudioEngine.Audio.Interfaces;

public interface IAudioProcessor
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("9922f616-0254-4a0c-8e25-489291d512bf")]
    public interface IProcessor
    {
        [PreserveSig] void Initialize(int sampleRate);
        /// <summary>
        /// Reads size samples from src and writes into dst. Both arrays are marshaled as plain
        /// pointers, so each must hold at least size elements.
        /// </summary>
        [PreserveSig] int Process([MarshalAs(UnmanagedType.LPArray)] float[] src, [MarshalAs(UnmanagedType.LPArray)] float[] dst, int size);
        /// <summary>
        /// Takes a PlaybackDeviceType cast to int, so the enum order fixes the value sent.
        /// </summary>
        [PreserveSig] void SetOutputDeviceType(int deviceType);
        /// <summary>
        /// Takes an Effect cast to int.
        /// </summary>
        [PreserveSig] void SetEffect(int effect);
        [PreserveSig] void SetEffectIntensity(float intensity);
        [PreserveSig] void EnableEqualizer(bool enable);
        [PreserveSig] void SetEqualizerGains([MarshalAs(UnmanagedType.LPArray)] float[] gains, int bandCount);
        [PreserveSig] void Set3DSpeakerVolume(int speakerId, float volume);
        [PreserveSig] void SetChannelVolume(int channelId, float volume);
        [PreserveSig] void SetBass(float bass);
    }
}

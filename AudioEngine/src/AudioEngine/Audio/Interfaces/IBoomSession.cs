/*
 * Declares the COM session object returned by BoomEngine.CreateSession for a given input and
 * output device. Methods returning int hand back the native status unchanged because of
 * PreserveSig. Void methods report no status. Errors raised later arrive through the registered
 * callback.
 */
using System.Runtime.InteropServices;

namespace AudioEngine.Audio.Interfaces;

[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("9c549c84-f5df-4c00-ab31-7c7429355882")]
public interface IBoomSession
{
    [PreserveSig] int SetAudioBufferCount(int bufferCount);
    [PreserveSig] int Start();
    [PreserveSig] void Stop();
    [PreserveSig] int Resume();
    [PreserveSig] void Suspend();
    [PreserveSig] void SetOutputDeviceType(int deviceType);
    /// <summary>
    /// Takes an Effect cast to int.
    /// </summary>
    [PreserveSig] void SetEffect(int effect);
    [PreserveSig] void SetEffectIntensity(float intensity);
    [PreserveSig] void EnableEqualizer(bool enable);
    [PreserveSig] void SetEqualizerGains([MarshalAs(UnmanagedType.LPArray)] float[] gains, int bandCount);
    [PreserveSig] void Set3DSpeakerVolume(int speakerId, float volume);
    [PreserveSig] void SetBass(float bass);
    [PreserveSig] void SetPreAmp(float intensity);
    [PreserveSig] void SetChannelVolume(int channelId, float volume);
    [PreserveSig] void SetStereoBalance(float balance);
    /// <summary>
    /// The marshaler keeps the delegate alive only for this call. The caller must hold a reference
    /// for as long as native code may invoke it.
    /// </summary>
    [PreserveSig] void SetErrorCallback([MarshalAs(UnmanagedType.FunctionPtr)] ErrorCallback call);
}

/// <summary>
/// Uses StdCall, unlike the Cdecl exports in BoomEngine, so this attribute must match how the
/// native side calls back.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void ErrorCallback(int error);

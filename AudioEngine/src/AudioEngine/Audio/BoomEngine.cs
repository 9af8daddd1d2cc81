using AudioEngine.Audio.Interfaces;
using System.Runtime.InteropServices;

namespace AudioEngine.Audio;

/// <summary>
/// Cdecl entry points into the native BoomEngine.dll.
/// </summary>
public static class BoomEngine
{
    /// <summary>
    /// The int is the native status; check it before using the session.
    /// </summary>
    [DllImport("BoomEngine.dll", EntryPoint = "CreateSession", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateSession(
        [MarshalAs(UnmanagedType.LPWStr)] string inputDeviceId,
        [MarshalAs(UnmanagedType.LPWStr)] string outputDeviceId,
        out IBoomSession interfacePointer);

    /// <summary>
    /// The caller allocates gains. A float array is pinned, so native writes show up in it, and it
    /// must be long enough for the preset's bands.
    /// </summary>
    [DllImport("BoomEngine.dll", EntryPoint = "GetEqualizerPresetGains", CallingConvention = CallingConvention.Cdecl)]
    public static extern void GetEqualizerPresetGains(
        EqualizerType eqType,
        int preset,
        float[] gains);

    [DllImport("BoomEngine.dll", EntryPoint = "CreateAudioProcessor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateAudioProcessor([MarshalAs(UnmanagedType.IUnknown)] out IAudioProcessor.IProcessor interfacePointer);
}

public enum EqualizerType
{
    Basic,
    Advanced
}

/// <summary>
/// Cast to int for SetOutputDeviceType, so member order fixes the native numbers. The settings'
/// OutputDeviceTypeIndex is cast to this type, so the order also follows the device type list.
/// </summary>
public enum PlaybackDeviceType
{
    BuiltInSpeakers,
    OverEarHeadphones,
    InCanalEarphones,
    InEarEarphones,
    BluetoothHeadphone,
    ExternalSpeakers,
    SurfaceHeadphone,
    BuiltinSpeakers = BuiltInSpeakers,
    Speaker = BuiltInSpeakers
}

public enum Effect
{
    None,
    SurroundSound,
    Ambience,
    Fidelity,
    DRC,
    Spatial,
    PitchShift,
    SpatialSurround,
    /// <summary>
    /// Not an engine effect: stands for every effect where a caller means all of them.
    /// </summary>
    All,
    Surround3D = SurroundSound,
    T3DSurround = SurroundSound,
    /// <summary>
    /// The demo effect of the intro, heard with the six surround speakers.
    /// </summary>
    Music = SurroundSound,
    NightMode = DRC,
    Pitch = PitchShift
}

public enum SurroundSpeaker
{
    FrontLeft,
    FrontRight,
    RearLeft,
    RearRight,
    Tweeter,
    Woofer
}

/// <summary>
/// Same names carry different numbers than in SurroundSpeaker, for example Woofer is 3 here and 5
/// there.
/// </summary>
public enum SpatialSurroundSpeaker
{
    FrontLeft,
    FrontRight,
    CenterTop,
    Woofer,
    RearLeft,
    RearRight
}

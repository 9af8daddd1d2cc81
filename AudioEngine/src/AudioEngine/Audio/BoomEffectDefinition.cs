using Windows.Foundation.Collections;
using Windows.Media.Effects;

namespace AudioEngine.Audio;

/// <summary>
/// The engine's audio effect for a WinRT media player, added with AddAudioEffect. Each setter also
/// writes its value into Properties under the property's name (enums as the engine's numbers), and
/// the effect reads that set, so a change reaches an effect that is already playing.
/// </summary>
public class BoomEffectDefinition : IAudioEffectDefinition
{
    /// <summary>
    /// The class id under which the engine registers its effect.
    /// </summary>
    public string ActivatableClassId => "BoomEngine.AudioEffect";

    public IPropertySet Properties { get; } = new PropertySet();

    public Effect Effect
    {
        get;
        set { field = value; Properties[nameof(Effect)] = (int)value; }
    }

    public PlaybackDeviceType OutputDeviceType
    {
        get;
        set { field = value; Properties[nameof(OutputDeviceType)] = (int)value; }
    }

    public bool FrontLeftSpeakerEnabled
    {
        get;
        set { field = value; Properties[nameof(FrontLeftSpeakerEnabled)] = value; }
    }

    public bool FrontRightSpeakerEnabled
    {
        get;
        set { field = value; Properties[nameof(FrontRightSpeakerEnabled)] = value; }
    }

    public bool RearLeftSpeakerEnabled
    {
        get;
        set { field = value; Properties[nameof(RearLeftSpeakerEnabled)] = value; }
    }

    public bool RearRightSpeakerEnabled
    {
        get;
        set { field = value; Properties[nameof(RearRightSpeakerEnabled)] = value; }
    }

    public bool TweeterEnabled
    {
        get;
        set { field = value; Properties[nameof(TweeterEnabled)] = value; }
    }

    public bool Woofer
    {
        get;
        set { field = value; Properties[nameof(Woofer)] = value; }
    }

    public bool EqualizerEnabled
    {
        get;
        set { field = value; Properties[nameof(EqualizerEnabled)] = value; }
    }

    public float Bass
    {
        get;
        set { field = value; Properties[nameof(Bass)] = value; }
    }

    public float[] EqualizerGains
    {
        get;
        set { field = value; Properties[nameof(EqualizerGains)] = value; }
    }

    public float Intensity
    {
        get;
        set { field = value; Properties[nameof(Intensity)] = value; }
    }
}

namespace AudioEngine.Audio;

/// <summary>
/// The engine's built-in equalizer presets, by preset index.
/// </summary>
public static class Presets
{
    /// <summary>
    /// Gains of the 10 basic bands.
    /// </summary>
    public static float[] GetBasic(int preset) => GetGains(EqualizerType.Basic, preset, 10);

    /// <summary>
    /// Gains of the 31 advanced bands.
    /// </summary>
    public static float[] GetAdvanced(int preset) => GetGains(EqualizerType.Advanced, preset, 31);

    private static float[] GetGains(EqualizerType type, int preset, int bandCount)
    {
        var gains = new float[bandCount];
        BoomEngine.GetEqualizerPresetGains(type, preset, gains);
        return gains;
    }
}

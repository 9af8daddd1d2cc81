namespace Foundation.Core
{
    public enum RepeatMode
    {
        Off,
        One,
        All
    }

    /// <summary>
    /// Whether a change came from the program itself or from the user.
    /// </summary>
    public enum ActionType
    {
        Automatic,
        Manual
    }

    /// <summary>
    /// The targets a hotkey can act on.
    /// </summary>
    public enum ServiceName
    {
        ShowWindow,
        PowerButton,
        Boom3DButton,
        EqualizerButton,
        EqualizerPresetButton,
        OutputDeviceButton
    }
}

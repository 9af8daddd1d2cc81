namespace Boom3D
{
    /// <summary>
    /// Which buttons a dialog shows, from the right: the primary one always.
    /// </summary>
    public enum DialogBoxButtons
    {
        Primary,
        PrimarySecondary,
        PrimarySecondaryAlternate
    }

    /// <summary>
    /// The button that closed a dialog. Primary and Ok are the names some callers use for
    /// PrimaryButton.
    /// </summary>
    public enum DialogBoxResult
    {
        PrimaryButton,
        SecondaryButton,
        AlternateButton,
        CloseButton,
        Primary = PrimaryButton,
        Ok = PrimaryButton
    }
}

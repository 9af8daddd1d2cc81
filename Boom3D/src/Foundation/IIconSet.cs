namespace Boom3D
{
    /// <summary>
    /// Icon shapes as WPF path markup strings.
    /// </summary>
    public interface IIconSet
    {
        string Speaker0 { get; }
        string Speaker1 { get; }
        string Speaker2 { get; }
        string Speaker3 { get; }
        string SpeakerMute { get; }
        string HeadphoneFilled { get; }
    }
}

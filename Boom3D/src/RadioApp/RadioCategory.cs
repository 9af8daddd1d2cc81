namespace Boom3D.RadioApp
{
    /// <summary>
    /// The page a radio screen loads first; the views pass it as the page number.
    /// </summary>
    public static class RadioCategory
    {
        public const int Popular = 1;
    }

    /// <summary>
    /// How a RadioItem lays out its station.
    /// </summary>
    public enum RadioDisplayType
    {
        FullWidth
    }
}

namespace Boom3D.Pages
{
    /// <summary>
    /// How a <see cref="BasePage"/> comes in once loaded.
    /// </summary>
    public enum PageAnimation
    {
        None,
        FadeIn,
        SlideAndFadeInFromRight
    }
}

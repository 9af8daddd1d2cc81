namespace Boom3D.Controls
{
    /// <summary>
    /// The busy indicator of the pages and the main window; the ring itself is
    /// <see cref="IndefiniteProgressRing"/>.
    /// </summary>
    public class ProgressRing : IndefiniteProgressRing
    {
    }
}

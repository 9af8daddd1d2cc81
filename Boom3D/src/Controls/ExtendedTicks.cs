/*
 * Tick bar that draws its own tick marks in place of the standard ones.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Boom3D.Controls
{
    class ExtendedTicks : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            for (int i = (int)Minimum; i < Maximum; i++)
            {
                // One 4-by-2 mark per integer from Minimum up to below Maximum, at y =
                // ActualHeight/12 + 7i; with ActualHeight 120, i = 0, 1, 2 land at 10, 17 and 24.
                dc.DrawRectangle(Fill, null, new Rect(new Point(0, ActualHeight / 12 + 7 * i), new Size(4, 2)));
            }
        }
    }
}

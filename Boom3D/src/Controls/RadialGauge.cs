/*
 * Maps between SliderValue and an angle on a fixed 270 degree arc. A value set by binding, by
 * MouseWheelMove or by a drag is coerced into Minimum to Maximum; a change of the range coerces it
 * again, and each change of the value raises ValueChanged and redraws. OnRender turns the value's
 * share of the range into a sweep for the trail and the thumb dot; SetValueFromPoint turns the
 * pointer's angle back into a value while the mouse is captured.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Boom3D.Controls
{
    /// <summary>
    /// Rotary knob drawn as a 270 degree arc open at the bottom: Minimum at the lower left,
    /// Maximum at the lower right. The part of the arc up to SliderValue is painted with
    /// TrailBrush. Dragging on the arc or the wheel (through MouseWheelMove) sets the value.
    /// </summary>
    public class RadialGauge : FrameworkElement
    {
        /// <summary>
        /// 135 degrees clockwise from the right is the lower left; 135 + 270 = 405, i.e. 45, the
        /// lower right.
        /// </summary>
        const double StartAngle = 135;
        const double SweepAngle = 270;
        /// <summary>
        /// Pen width and thumb dot radius; also taken off the radius so that the stroke stays
        /// inside the control.
        /// </summary>
        const double Thickness = 4;

        /// <summary>
        /// Two-way by default, so a drag writes back to a bound source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register(nameof(SliderValue), typeof(double), typeof(RadialGauge),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender, OnSliderValueChanged, CoerceSliderValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(RadialGauge),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(RadialGauge),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender, OnRangeChanged));

        public static readonly DependencyProperty TrailBrushProperty = DependencyProperty.Register(nameof(TrailBrush), typeof(Brush), typeof(RadialGauge),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xB2, 0x66, 0xE5)), FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Brush TrackBrush = new SolidColorBrush(Color.FromRgb(48, 51, 54));

        /// <summary>
        /// Raised after SliderValue has changed, whatever changed it.
        /// </summary>
        public event EventHandler ValueChanged;

        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public Brush TrailBrush
        {
            get { return (Brush)GetValue(TrailBrushProperty); }
            set { SetValue(TrailBrushProperty, value); }
        }

        /// <summary>
        /// One wheel notch (a delta of 120) moves the value by a twentieth of the range.
        /// </summary>
        public void MouseWheelMove(int delta)
        {
            // Example: for -12 to 12 the range is 24, so one notch adds 1.2 and a negative delta
            // subtracts; coercion stops it at the ends.
            SliderValue += delta / 120.0 * (Maximum - Minimum) / 20;
        }

        private static object CoerceSliderValue(DependencyObject d, object baseValue)
        {
            var gauge = (RadialGauge)d;
            // If Minimum exceeds Maximum, the result is Minimum.
            return Math.Max(gauge.Minimum, Math.Min(gauge.Maximum, (double)baseValue));
        }

        private static void OnSliderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = (RadialGauge)d;
            // Runs only when the effective value changes, so a set that coerces to the current
            // value raises nothing.
            gauge.ValueChanged?.Invoke(gauge, EventArgs.Empty);
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Pulls the current value back inside a range that has shrunk past it.
            d.CoerceValue(SliderValueProperty);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            var radius = Math.Min(ActualWidth, ActualHeight) / 2 - Thickness;
            if (radius <= 0)
            {
                return;
            }

            // Transparent fill so that the whole disc takes the mouse.
            drawingContext.DrawEllipse(Brushes.Transparent, null, center, radius + Thickness, radius + Thickness);
            drawingContext.DrawGeometry(null, new Pen(TrackBrush, Thickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round }, Arc(center, radius, SweepAngle));

            var range = Maximum - Minimum;
            // An empty or inverted range counts as zero: no trail, and the dot sits at the start.
            var fraction = range > 0 ? (SliderValue - Minimum) / range : 0;
            if (fraction > 0)
            {
                drawingContext.DrawGeometry(null, new Pen(TrailBrush, Thickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round }, Arc(center, radius, SweepAngle * fraction));
            }
            // Example: halfway through the range the dot sits at 135 + 135 = 270 degrees, the top
            // centre.
            drawingContext.DrawEllipse(Brushes.White, null, PointAt(center, radius, StartAngle + SweepAngle * fraction), Thickness, Thickness);
        }

        private static Geometry Arc(Point center, double radius, double sweep)
        {
            var figure = new PathFigure { StartPoint = PointAt(center, radius, StartAngle) };
            // isLargeArc must be set for sweeps above 180 degrees, or ArcSegment takes the shorter
            // arc between the same two points.
            figure.Segments.Add(new ArcSegment(PointAt(center, radius, StartAngle + sweep), new Size(radius, radius), 0, sweep > 180, SweepDirection.Clockwise, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>
        /// Angles are in degrees, clockwise from the right, as the screen's y axis points down.
        /// </summary>
        private static Point PointAt(Point center, double radius, double angle)
        {
            var radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture keeps moves arriving outside the control during a drag; if it fails, the
            // press is left unhandled.
            if (IsEnabled && CaptureMouse())
            {
                SetValueFromPoint(e.GetPosition(this));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                SetValueFromPoint(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// A point in the gap at the bottom goes to the nearer end of the arc.
        /// </summary>
        private void SetValueFromPoint(Point point)
        {
            // Atan2 gives -180 to 180 degrees around the centre, clockwise positive as in PointAt.
            var angle = Math.Atan2(point.Y - ActualHeight / 2, point.X - ActualWidth / 2) * 180 / Math.PI;
            // Shifts to degrees past the start, in 0 to 360: straight up is -90, giving (-225 +
            // 360) % 360 = 135, the middle of the range.
            var fromStart = ((angle - StartAngle) % 360 + 360) % 360;
            if (fromStart > SweepAngle)
            {
                // The gap covers 270 to 360; past its middle, 315, the point goes to Minimum, else
                // to Maximum, so a point straight below (315) gives Maximum.
                fromStart = fromStart > SweepAngle + (360 - SweepAngle) / 2 ? 0 : SweepAngle;
            }
            // Linear map from sweep to range; the coercion still clamps the result.
            SliderValue = Minimum + fromStart / SweepAngle * (Maximum - Minimum);
        }
    }
}

/*
 * Slider that draws its selection range from Midpoint to the current Value and executes Command
 * with CommandParameter on each value change. A mouse wheel step moves Value by SmallChange. A
 * drag can also be picked up by sliding onto the thumb with the left button held.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Boom3D.Controls
{
    /// <summary>
    /// Extends the Slider Control with Command and CommandParameter members
    /// </summary>
    [TemplatePart(Name = PartThumbName, Type = typeof(Thumb))]
    public class ExtendedSlider : Slider
    {
        public const string PartThumbName = "Thumb";
        private Thumb PartThumb;

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(ExtendedSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(ExtendedSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty MidpointProperty = DependencyProperty.Register(
            nameof(Midpoint), typeof(double), typeof(ExtendedSlider), new PropertyMetadata(0.0, MidpointChanged));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PartThumb = GetTemplateChild(PartThumbName) as Thumb;
            // The template must contain a Thumb named "Thumb", or this line throws.
            PartThumb.MouseEnter += PartThumb_MouseEnter;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            MouseWheelMove(e.Delta);
        }

        private void MouseWheelMove(int delta)
        {
            if (delta > 0 && Value <= Maximum)
            {
                Value += SmallChange;
            }
            else
            {
                if (Value > Minimum)
                {
                    Value -= SmallChange;
                }
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // The selection runs from the lower of Value and Midpoint to the higher: with Midpoint
            // 0, a Value of -3 selects -3 to 0 and a Value of 5 selects 0 to 5.
            if (Value < Midpoint)
            {
                SelectionEnd = Midpoint;
                SelectionStart = Value;
            }
            else
            {
                SelectionEnd = Value;
                SelectionStart = Midpoint;
            }

            // Runs on every value change, including each step of an animation, and also when
            // Midpoint changes.
            Command?.Execute(CommandParameter);
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public double Midpoint
        {
            get { return (double)GetValue(MidpointProperty); }
            set { SetValue(MidpointProperty, value); }
        }

        private static void MidpointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtendedSlider)!.OnValueChanged((double)e.OldValue,(double)e.NewValue);
        }

        private void PartThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // When the pointer reaches the thumb with the left button already down and nothing
            // holds mouse capture, a synthetic left-button-down is raised on the thumb, so it
            // starts dragging as if it had been pressed.
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)

            {
                var routedEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = MouseLeftButtonDownEvent
                };

                (sender as Thumb)!.RaiseEvent(routedEvent);
            }
        }
    }
}

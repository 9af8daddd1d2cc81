/*
 * A slider that colours its template's selection rectangle by value: below Midpoint it gets a
 * teal-to-purple diagonal gradient, and at or above Midpoint a purple-to-pink one. The fill is
 * recomputed when the template is applied, when Value changes and when the control is enabled
 * again. Disabling it swaps in a flat dark grey.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Boom3D.Controls
{
    /// <summary>
    /// Declares the part the template must supply; without a Rectangle of this name, every fill
    /// update does nothing.
    /// </summary>
    [TemplatePart(Name = "PART_SelectionRange", Type = typeof(Rectangle))]
    public class IntensitySlider : ExtendedSlider
    {
        #region Fields

        public const string PartSelectionRangeName = "PART_SelectionRange";
        /// <summary>
        /// Null until OnApplyTemplate finds the part, and stays null if the template has no
        /// Rectangle of that name.
        /// </summary>
        private Rectangle PARTSelectionRange;

        #endregion

        #region Constructors

        static IntensitySlider()
        {
            // Makes default style lookup use this type, so the template that holds the part is
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntensitySlider), new FrameworkPropertyMetadata(typeof(IntensitySlider)));
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The `as` cast gives null for a missing or wrongly typed part, which the null checks
            // below rely on.
            PARTSelectionRange = GetTemplateChild(PartSelectionRangeName) as Rectangle;

            IsEnabledChanged += IntensitySlider_IsEnabledChanged;

            // Sets the first fill to match the current Value.
            UpdateSliderSelectionRange();
        }

        /// <summary>
        /// The flat grey replaces the gradient while disabled; on re-enable the gradient is rebuilt
        /// from the current Value.
        /// </summary>
        private void IntensitySlider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PARTSelectionRange == null)
                return;

            if (!IsEnabled)
            {
                PARTSelectionRange.Fill = new SolidColorBrush(Color.FromRgb(48, 51, 54));
            }
            else
            {
                UpdateSliderSelectionRange();
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Value already equals newValue here, so the brush matches the new position.
            UpdateSliderSelectionRange();
        }

        #endregion

        /// <summary>
        /// Both brushes share the purple colour, so the shift at Midpoint stays continuous. For
        /// example, with Midpoint 50, Value 49.9 takes the first brush and 50 the second.
        /// </summary>
        public void UpdateSliderSelectionRange()
        {
            if (PARTSelectionRange == null)
                return;

            if (Value < Midpoint)
            {
                PARTSelectionRange.Fill = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 1), // Bottom-left
                    EndPoint = new Point(1, 0), // Top-right
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(Color.FromRgb(0, 178, 204), 0.0),     // #00B2CC
                        new GradientStop(Color.FromRgb(178, 102, 229), 1.0)   // #B266E5
                    }
                };
            }
            else
            {
                PARTSelectionRange.Fill = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 1), // Bottom-left
                    EndPoint = new Point(1, 0), // Top-right
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop(Color.FromRgb(178, 102, 229), 0.0),
                        new GradientStop(Color.FromRgb(229, 51, 127), 1.0)   // #E5337F
                    }
                };
            }
        }
    }
}

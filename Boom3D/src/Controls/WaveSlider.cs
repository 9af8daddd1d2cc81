using System.Windows;

namespace Boom3D.Controls
{
    /// <summary>
    /// Slider that moves the whole equalizer curve. Its value runs over the band range, -12 to
    /// +12; the limits are the room left above the highest and below the lowest band, offset by
    /// 12, as BoomEqualizer reports them.
    /// </summary>
    public class WaveSlider : ExtendedSlider
    {
        public static readonly DependencyProperty EqualizerSliderUpperLimitProperty = DependencyProperty.Register(nameof(EqualizerSliderUpperLimit), typeof(double), typeof(WaveSlider), new PropertyMetadata(24.0));
        public static readonly DependencyProperty EqualizerSliderLowerLimitProperty = DependencyProperty.Register(nameof(EqualizerSliderLowerLimit), typeof(double), typeof(WaveSlider), new PropertyMetadata(0.0));

        /// <summary>
        /// Raised on every change of the value, from a drag or from code.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> SliderValueChanged;

        public WaveSlider()
        {
            Minimum = -12;
            Maximum = 12;
        }

        public double SliderValue
        {
            get { return Value; }
            set { Value = value; }
        }

        public double EqualizerSliderUpperLimit
        {
            get { return (double)GetValue(EqualizerSliderUpperLimitProperty); }
            set { SetValue(EqualizerSliderUpperLimitProperty, value); }
        }

        public double EqualizerSliderLowerLimit
        {
            get { return (double)GetValue(EqualizerSliderLowerLimitProperty); }
            set { SetValue(EqualizerSliderLowerLimitProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            SliderValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }
    }
}

/*
 * A user control for a surround effect. An on/off state switches its visual state, a radial gauge
 * holds a signed level value, and clicks on parts of the control toggle a 3D screen mode or run
 * DisableOverlayCommand. Each change of IsOn updates visuals, raises IsOnChanged and runs
 * ToggleCommand. Each change of SliderValue recolours the gauge trail, runs ValueChangedCommand
 * and raises ValueChanged. The mouse wheel reaches the gauge only while the control is on, and a
 * speaker-off hint shows only when IsOn and IsSpeakerOff are both true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Boom3D.Controls
{
    /// <summary>
    /// Interaction logic for SurroundButton.xaml
    /// </summary>
    public partial class SurroundButton : UserControl
    {
        public SurroundButton()
        {
            InitializeComponent();
            MouseWheel += SurroundButton_MouseWheel;
            // IsOn still holds its default false here, so this starts MainGrid in the off visual
            // state with the hint collapsed. Later IsOn changes arrive through OnIsOnValueChanged.
            UpdateSlider();
            Loaded += SurroundButton_Loaded;
        }


        public static readonly DependencyProperty IsMiniModeProperty = DependencyProperty.Register(nameof(IsMiniMode), typeof(bool), typeof(SurroundButton), new PropertyMetadata(false));
        public bool IsMiniMode
        {
            get { return (bool)GetValue(IsMiniModeProperty); }
            set { SetValue(IsMiniModeProperty, value); }
        }
        private void SurroundButton_Loaded(object sender, RoutedEventArgs e)
        {
            // If IsOn is already true at load and IsExpired is false, ToggleCommand runs once more
            // with the control as parameter. This is in addition to any run made when IsOn
            // changed.
            if (IsOn && !IsExpired)
            {
                ToggleCommand?.Execute(this);
            }
        }

        public static readonly DependencyProperty IsExpiredProperty = DependencyProperty.Register(nameof(IsExpired), typeof(bool), typeof(SurroundButton), new PropertyMetadata(false));
        public bool IsExpired
        {
            get { return (bool)GetValue(IsExpiredProperty); }
            set { SetValue(IsExpiredProperty, value); }
        }

        private void SurroundButton_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel input is ignored while off. When on, the raw Delta is passed unchanged to the
            // gauge.
            if (IsOn)
            {
                radialGauge.MouseWheelMove(e.Delta);
            }
        }

        public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register(nameof(SliderValue), typeof(double), typeof(SurroundButton), new PropertyMetadata(0.0, OnSliderValueChanged));

        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set
            {
                SetValue(SliderValueProperty, value);
            }
        }
        /// <summary>
        /// The trail brush is updated first. The command then receives the new value, and
        /// ValueChanged is raised with the gauge, not this control, as sender.
        /// </summary>
        private static void OnSliderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurroundButton surroundButton = d as SurroundButton;

            surroundButton.SliderValueChanged((double)e.OldValue, (double)e.NewValue);

            surroundButton.ValueChangedCommand?.Execute((double)e.NewValue);
            surroundButton.ValueChanged?.Invoke(surroundButton.radialGauge, EventArgs.Empty);
        }

        /// <summary>
        /// Only the sign of the new value picks the brush: below zero gets one two-stop gradient,
        /// zero and above get another. Both run diagonally from the bottom-left to the top-right
        /// corner. For example, 0.2 to -0.1 switches gradients, while 0.2 to 0.5 replaces the brush
        /// with an identical one.
        /// </summary>
        private void SliderValueChanged(double oldValue, double newValue)
        {
            if (newValue < 0)
            {

                radialGauge.TrailBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 1),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection
                                {
                                    new GradientStop(Color.FromRgb(0x00, 0xB2, 0xCC),0),
                                    new GradientStop(Color.FromRgb(0xB2, 0x66, 0xE5),1)
                                }
                };
            }
            else
            {
                radialGauge.TrailBrush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 1),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection
                                {
                                    new GradientStop(Color.FromRgb(0xB2, 0x66, 0xE5),0),
                                    new GradientStop(Color.FromRgb(0xE5, 0x33, 0x7F),1)
                                }
                };
            }
        }

        public static readonly DependencyProperty OnImageProperty = DependencyProperty.Register(nameof(OnImage), typeof(ImageSource), typeof(SurroundButton), new PropertyMetadata(null));
        public ImageSource OnImage
        {
            get { return (ImageSource)GetValue(OnImageProperty); }
            set { SetValue(OnImageProperty, value); }
        }



        public static readonly DependencyProperty OffImageProperty = DependencyProperty.Register(nameof(OffImage), typeof(ImageSource), typeof(SurroundButton), new PropertyMetadata(null));
        public ImageSource OffImage
        {
            get { return (ImageSource)GetValue(OffImageProperty); }
            set { SetValue(OffImageProperty, value); }
        }



        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(SurroundButton), new PropertyMetadata(null));
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }



        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(nameof(ValueChangedCommand), typeof(ICommand), typeof(SurroundButton), new PropertyMetadata(null));
        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(SurroundButton), new PropertyMetadata(null));
        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty ToggleCommandProperty = DependencyProperty.Register(nameof(ToggleCommand), typeof(ICommand), typeof(SurroundButton), new PropertyMetadata(null));
        public ICommand ToggleCommand
        {
            get { return (ICommand)GetValue(ToggleCommandProperty); }
            set { SetValue(ToggleCommandProperty, value); }
        }

        public static readonly DependencyProperty SurroundScreenCommandProperty = DependencyProperty.Register(nameof(SurroundScreenCommand), typeof(ICommand), typeof(SurroundButton), new PropertyMetadata(null));
        public ICommand SurroundScreenCommand
        {
            get { return (ICommand)GetValue(SurroundScreenCommandProperty); }
            set { SetValue(SurroundScreenCommandProperty, value); }
        }


        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register("IsOn", typeof(bool), typeof(SurroundButton), new PropertyMetadata(false, OnIsOnValueChanged));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set
            {
                SetValue(IsOnProperty, value);
            }
        }

        /// <summary>
        /// Visual state and hint are updated before IsOnChanged fires and before ToggleCommand runs
        /// with the control as parameter, so both observers see the new state already applied.
        /// </summary>
        private static void OnIsOnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surroundButton = (SurroundButton)d;
            surroundButton.UpdateSlider();
            surroundButton.IsOnChanged?.Invoke(surroundButton, EventArgs.Empty);

            surroundButton.ToggleCommand?.Execute(surroundButton);
        }


        public static readonly DependencyProperty IsSpeakerOffProperty = DependencyProperty.Register("IsSpeakerOff", typeof(bool), typeof(SurroundButton), new PropertyMetadata(false, OnIsSpeakerOffChanged));

        public bool IsSpeakerOff
        {
            get { return (bool)GetValue(IsSpeakerOffProperty); }
            set
            {
                SetValue(IsSpeakerOffProperty, value);
            }
        }

        /// <summary>
        /// Only the hint depends on this flag, so only the hint is recomputed.
        /// </summary>
        private static void OnIsSpeakerOffChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surroundButton = (SurroundButton)d;
            surroundButton.UpdateHintText();
        }

        private void UpdateHintText()
        {
            // The hint needs both flags. It is re-evaluated from the IsSpeakerOff callback and
            // from UpdateSlider, so flipping either flag refreshes it.
            if (IsOn && IsSpeakerOff)
            {
                SpeakerOffHint.Visibility = Visibility.Visible;
            }
            else
            {
                SpeakerOffHint.Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateSlider()
        {
            if (IsOn)
            {
                // Transitions are requested, so the switch between the two states can animate.
                VisualStateManager.GoToElementState(MainGrid, "OnVisualState", true);
            }
            else
            {
                VisualStateManager.GoToElementState(MainGrid, "OffVisualState", true);
            }
            UpdateHintText();
        }

        private void TextBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The click is ignored while off, while disabled, or when the left button isn't down.
            // Is3DScreenOn flips before SurroundScreenCommand runs, so the command reads the new
            // value. On3DSoundButtonPressed is then raised with the clicked element and the mouse
            // args.
            if (IsOn && IsEnabled && e.LeftButton == MouseButtonState.Pressed)
            {
                Is3DScreenOn = !Is3DScreenOn;
                SurroundScreenCommand?.Execute(this);
                this.On3DSoundButtonPressed?.Invoke(sender, e);
            }
        }

        public static readonly DependencyProperty Is3DScreenOnProperty = DependencyProperty.Register(nameof(Is3DScreenOn), typeof(bool), typeof(SurroundButton), new PropertyMetadata(false));
        public bool Is3DScreenOn
        {
            get { return (bool)GetValue(Is3DScreenOnProperty); }
            set
            {
                SetValue(Is3DScreenOnProperty, value);
            }
        }


        private void Plus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Plus and minus jump the gauge straight to its limits rather than stepping.
            radialGauge.SliderValue = radialGauge.Maximum;
        }

        private void Minus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            radialGauge.SliderValue = radialGauge.Minimum;
        }
        public static readonly DependencyProperty DisableOverlayCommandProperty = DependencyProperty.Register(nameof(DisableOverlayCommand), typeof(ICommand), typeof(SurroundButton), new PropertyMetadata(null));
        public ICommand DisableOverlayCommand
        {
            get { return (ICommand)GetValue(DisableOverlayCommandProperty); }
            set { SetValue(DisableOverlayCommandProperty, value); }
        }

        /// <summary>
        /// Apart from On3DSoundButtonPressed, which forwards the mouse args, these events carry
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler IsOnChanged;
        public event EventHandler On3DSoundButtonPressed;
        public event EventHandler ValueChanged;

        public event MouseButtonEventHandler TrialMouseLeftButtonDown;

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DisableOverlayCommand receives the clicked element as parameter, while
            // TrialMouseLeftButtonDown is raised with this control as sender.
            DisableOverlayCommand?.Execute(sender);
            TrialMouseLeftButtonDown?.Invoke(this, e);
        }

        private void LabelTB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void RadialGauge_ValueChanged(object sender, EventArgs e)
        {
            // This rounds SliderValue to two decimals by formatting and parsing in the current
            // culture: 0.456 becomes "0.46" and then 0.46. The write goes through the dependency
            // property, so OnSliderValueChanged runs again only when the rounded value differs. A
            // value that already has two decimals causes no further change.
            SliderValue = Convert.ToDouble(string.Format("{0:0.00}", SliderValue));
        }
    }
}

/*
 * A radial gauge button with an on/off toggle, a single SliderValue and an optional trial overlay.
 * A change to SliderValue raises ValueChanged with the gauge as sender and runs
 * ValueChangedCommand. When the gauge reports a move, SliderValue is written back rounded to two
 * decimals, which can re-enter that same change path. Changing IsOn switches MainGrid between its
 * on and off visual states, runs ToggleCommand and raises IsOnChanged. TrialOverlayEnabled shows
 * or hides the overlay grid, and a click on that grid runs DisableOverlayCommand and raises
 * TrialMouseLeftButtonDown.
 */
using Loc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;



namespace Boom3D.Controls
{
    public partial class RadialSliderButton : UserControl
    {
        /// <summary>
        /// The constructor sets the initial visual state, because OnIsOnValueChanged fires only on
        /// a change away from the default false.
        /// </summary>
        public RadialSliderButton()
        {
            InitializeComponent();

            this.UpdateSlider();
        }

        private void RadialSliderButton_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// The wheel delta is passed to the gauge only while IsOn is true. When off, the wheel is
        /// ignored.
        /// </summary>
        private void RadialSliderButton_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.IsOn)
            {
                this.radialGauge.MouseWheelMove(e.Delta);
            }
        }

        #region Event Handlers
        /// <summary>
        /// Event raised when <see cref="IsOn"/> property changed.
        /// </summary>
        public event EventHandler IsOnChanged;

        /// <summary>
        /// Event raised when the slider value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
		/// Command for doing something after the slider value has been changed from GUI.
		/// </summary>
		public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register("ValueChangedCommand", typeof(ICommand), typeof(RadialSliderButton));
        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        /// <summary>
        /// Command parameter for <see cref="ValueChangedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(RadialSliderButton));
        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }



        /// <summary>
		/// Command for doing something in response to a change in the On/Off state.
		/// </summary>
		public static readonly DependencyProperty ToggleCommandProperty = DependencyProperty.Register("ToggleCommand", typeof(ICommand), typeof(RadialSliderButton));
        public ICommand ToggleCommand
        {
            get { return (ICommand)this.GetValue(ToggleCommandProperty); }
            set { this.SetValue(ToggleCommandProperty, value); }
        }

        /// <summary>
        /// Dependency property for enabling the trial overlay. The overlay starts hidden, as the
        /// default false is never reported as a change.
        /// </summary>
        public static readonly DependencyProperty TrialOverlayEnabledProperty = DependencyProperty.Register("TrialOverlayEnabled", typeof(bool), typeof(RadialSliderButton),
            new PropertyMetadata(false, (d, e) => ((RadialSliderButton)d).OnTrialEnabledChanged((bool)e.NewValue, (bool)e.OldValue)));
        public bool TrialOverlayEnabled
        {
            get { return (bool)this.GetValue(TrialOverlayEnabledProperty); }
            set { this.SetValue(TrialOverlayEnabledProperty, value); }
        }

        /// <summary>
        /// Hidden, rather than Collapsed, keeps the overlay's layout space when it is not shown, so
        /// surrounding elements do not shift when it toggles.
        /// </summary>
        private void OnTrialEnabledChanged(bool newValue, bool oldValue)
        {
            if (newValue)
            {
                this.TrialOverlayGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.TrialOverlayGrid.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region Model Properties

        /// <summary>
        /// There is no coerce callback here, so any value is stored as given. Rounding happens only
        /// in RadialGauge_ValueChanged.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register("SliderValue", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(0.0, OnSliderValueChanged));
        /// <summary>
        /// The sender passed to ValueChanged is the inner gauge rather than this control. The
        /// command gets CommandParameter, not the new value, so it must read SliderValue itself if
        /// needed.
        /// </summary>
        private static void OnSliderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as RadialSliderButton;
            sender.ValueChanged?.Invoke(sender.radialGauge, EventArgs.Empty);
            sender.ValueChangedCommand?.Execute(sender.CommandParameter);
        }
        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(100.0));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(0.0));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// StepSize defaults to 0, while the range defaults to 0 to 100.
        /// </summary>
        public static readonly DependencyProperty StepSizeProperty = DependencyProperty.Register("StepSize", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(0.0));
        public double StepSize
        {
            get { return (double)GetValue(StepSizeProperty); }
            set { SetValue(StepSizeProperty, value); }
        }

        public static readonly DependencyProperty LeftIconProperty = DependencyProperty.Register("LeftIcon", typeof(ImageSource), typeof(RadialSliderButton));
        public ImageSource LeftIcon
        {
            get { return (ImageSource)GetValue(LeftIconProperty); }
            set { SetValue(LeftIconProperty, value); }
        }

        public static readonly DependencyProperty RightIconProperty = DependencyProperty.Register("RightIcon", typeof(ImageSource), typeof(RadialSliderButton));
        public ImageSource RightIcon
        {
            get { return (ImageSource)GetValue(RightIconProperty); }
            set { SetValue(RightIconProperty, value); }
        }

        /// <summary>
        /// MinAngle and MaxAngle default to a full turn, 0 to 360.
        /// </summary>
        public static readonly DependencyProperty MinAngleProperty = DependencyProperty.Register("MinAngle", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(0.0));
        public double MinAngle
        {
            get { return (double)GetValue(MinAngleProperty); }
            set { SetValue(MinAngleProperty, value); }
        }

        public static readonly DependencyProperty MaxAngleProperty = DependencyProperty.Register("MaxAngle", typeof(double), typeof(RadialSliderButton), new PropertyMetadata(360.0));
        public double MaxAngle
        {
            get { return (double)GetValue(MaxAngleProperty); }
            set { SetValue(MaxAngleProperty, value); }
        }

        public static readonly DependencyProperty IsTwoWayProperty = DependencyProperty.Register("IsTwoWay", typeof(bool), typeof(RadialSliderButton), new PropertyMetadata(false));
        public bool IsTwoWay
        {
            get { return (bool)GetValue(IsTwoWayProperty); }
            set { SetValue(IsTwoWayProperty, value); }
        }

        public static readonly DependencyProperty OnImageProperty = DependencyProperty.Register("OnImage", typeof(ImageSource), typeof(RadialSliderButton), new PropertyMetadata(null));
        public ImageSource OnImage
        {
            get { return (ImageSource)this.GetValue(OnImageProperty); }
            set { this.SetValue(OnImageProperty, value); }
        }

        public static readonly DependencyProperty OffImageProperty = DependencyProperty.Register("OffImage", typeof(ImageSource), typeof(RadialSliderButton), new PropertyMetadata(null));
        public ImageSource OffImage
        {
            get { return (ImageSource)this.GetValue(OffImageProperty); }
            set { this.SetValue(OffImageProperty, value); }
        }

        /// <summary>
        /// "Content" is the label until the owner sets Text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RadialSliderButton), new PropertyMetadata("Content"));
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// This registration couples a change callback with a coerce callback.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(RadialSliderButton), new PropertyMetadata(false, OnIsOnValueChanged, OnIsOnCoerceValue));
        public bool IsOn
        {
            get { return (bool)this.GetValue(IsOnProperty); }
            set { this.SetValue(IsOnProperty, value); }
        }
        /// <summary>
        /// The base value is returned unchanged, so any requested on/off value is accepted.
        /// </summary>
        private static object OnIsOnCoerceValue(DependencyObject d, object baseValue)
        {
            var coerceValue = baseValue;

            return coerceValue;
        }

        /// <summary>
        /// The visual state switches first, then ToggleCommand runs with the control as parameter,
        /// then IsOnChanged is raised. Listeners therefore see the new look already applied.
        /// </summary>
        private static void OnIsOnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadialSliderButton slider = (RadialSliderButton)d;
            slider.UpdateSlider();

            slider.ToggleCommand?.Execute(slider);
            slider.IsOnChanged?.Invoke(slider, EventArgs.Empty);
        }

        /// <summary>
        /// GoToElementState searches MainGrid's own visual state groups, and true plays the
        /// transitions. An unknown state name leaves the current look unchanged.
        /// </summary>
        private void UpdateSlider()
        {
            if (this.IsOn)
            {
                VisualStateManager.GoToElementState(this.MainGrid, "OnVisualState", true);
            }
            else
            {
                VisualStateManager.GoToElementState(this.MainGrid, "OffVisualState", true);
            }
        }

        #endregion

        #region ICommands

        /// <summary>
		/// The owner object's command to disable the tuner when the overlay is clicked.
		/// </summary>
		public static readonly DependencyProperty DisableOverlayCommandProperty = DependencyProperty.Register("DisableOverlayCommand", typeof(ICommand), typeof(RadialSliderButton));
		public ICommand DisableOverlayCommand
		{
			get { return (ICommand)this.GetValue(DisableOverlayCommandProperty); }
			set { this.SetValue(DisableOverlayCommandProperty, value); }
		}

		/// <summary>
		/// Event raised when the Trial Overlay is left clicked.
		/// </summary>
		public event MouseButtonEventHandler TrialMouseLeftButtonDown;

        #endregion

        #region Private Methods


        /// <summary>
        /// An overlay click runs DisableOverlayCommand with the clicked element as parameter. It
        /// then raises TrialMouseLeftButtonDown with this control as sender.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DisableOverlayCommand?.Execute(sender);
			this.TrialMouseLeftButtonDown?.Invoke(this, e);
		}

        /// <summary>
        /// A label click flips the inner toggle button's IsOn, so the text works as part of the
        /// toggle's hit area.
        /// </summary>
        private void LabelTB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toggleImageButton.IsOn = toggleImageButton.IsOn == false ? true : false;
        }

        /// <summary>
        /// This rounds the stored value to two decimals after each gauge move. For example, 42.567
        /// is written back as 42.57, which differs from the stored value, so OnSliderValueChanged
        /// fires again and listeners get a second notification. An already rounded value such as
        /// 42.5 equals the stored one, so the write raises nothing.
        /// </summary>
        private void RadialGauge_ValueChanged(object sender, EventArgs e)
        {
			// Formatting and parsing both use the current culture, so the decimal separator
			// survives the round trip.
			this.SliderValue = Convert.ToDouble(String.Format("{0:0.00}", this.SliderValue));
        }

        #endregion
    }
}

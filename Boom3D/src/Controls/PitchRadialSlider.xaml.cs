/*
 * A rotary pitch control that merges a circular gauge and a vertical slider into one value and
 * reports on/off changes to its owner. Both inputs feed PitchValueChanged, which adds
 * CircularSliderValue and VerticalSliderValue into SliderValue. The coerce callback rounds
 * SliderValue to two decimals, then the ValueChanged event and ValueChangedCommand fire in that
 * order. Changing IsOn switches MainGrid between its on and off visual states, runs ToggleCommand
 * and raises IsOnChanged. The mouse wheel moves the gauge only while IsOn is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Loc;


namespace Boom3D.Controls
{ 
    public partial class PitchRadialSlider : UserControl
    {
       
        /// <summary>
        /// The constructor applies the visual state for the current IsOn because OnIsOnValueChanged
        /// runs only on an actual change. Without this call, a control left at the default false
        /// would never enter OffVisualState.
        /// </summary>
        public PitchRadialSlider()
        {
            InitializeComponent();

            this.MouseWheel += PitchRadialSlider_MouseWheel;

            this.UpdateSlider();
            this.Loaded += PitchRadialSlider_Loaded;
        }

        /// <summary>
        /// On load, a control that is on and not expired runs ToggleCommand with itself as the
        /// parameter. An off or expired control sends nothing at this point.
        /// </summary>
        private void PitchRadialSlider_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsOn && !IsExpired)
            {
                this.ToggleCommand?.Execute(this);
            }
        }

        /// <summary>
        /// The raw wheel delta (a signed amount per notch) goes straight to the gauge while on.
        /// When off, the wheel is ignored and the gauge keeps its position.
        /// </summary>
        private void PitchRadialSlider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.IsOn)
            {
                this.radialGauge.MouseWheelMove(e.Delta);
            }
        }
        #region Model Properties

        /// <summary>
        /// Only the Loaded handler reads IsExpired, where true suppresses the on-load
        /// ToggleCommand.
        /// </summary>
        public static readonly DependencyProperty IsExpiredProperty = DependencyProperty.Register("IsExpired", typeof(bool), typeof(PitchRadialSlider), new PropertyMetadata(false));
        public bool IsExpired
        {
            get { return (bool)GetValue(IsExpiredProperty); }
            set { SetValue(IsExpiredProperty, value); }
        }

		/// <summary>
		/// Every value set through a binding, XAML or PitchValueChanged passes through
		/// OnSliderValueCoerce before it is stored, so SliderValue holds at most two decimals.
		/// </summary>
		public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register("SliderValue", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(0.0, OnSliderValueChanged, OnSliderValueCoerce));

        /// <summary>
        /// Formatting with "0.00" and parsing back rounds to two decimals, for example 1.23456
        /// becomes "1.23" and then 1.23. Both steps use the current culture, so the decimal
        /// separator round-trips.
        /// </summary>
        private static object OnSliderValueCoerce(DependencyObject d, object baseValue)
        {
			var coerceValue = baseValue;
			coerceValue = Convert.ToDouble(String.Format("{0:0.00}", coerceValue));
			return coerceValue;
        }

        private static void OnSliderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public double SliderValue
		{
			get { return (double)GetValue(SliderValueProperty); }
			set { SetValue(SliderValueProperty, value); }
		}

		/// <summary>
		/// This value is one of the two addends of SliderValue, for example 2.5 here plus 0.75
		/// vertical gives 3.25.
		/// </summary>
		public static readonly DependencyProperty CircularSliderValueProperty = DependencyProperty.Register("CircularSliderValue", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(default(double)));
		public double CircularSliderValue
		{
			get { return (double)GetValue(CircularSliderValueProperty); }
			set { SetValue(CircularSliderValueProperty, value); }
		}

		public static readonly DependencyProperty VerticalSliderValueProperty = DependencyProperty.Register("VerticalSliderValue", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(default(double)));
		public double VerticalSliderValue
		{
			get { return (double)GetValue(VerticalSliderValueProperty); }
			set { SetValue(VerticalSliderValueProperty, value); }
		}

		/// <summary>
		/// Maximum, Minimum and StepSize default to a 0 to 100 range in steps of 1.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(100.0));
		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(0.0));
		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public static readonly DependencyProperty StepSizeProperty = DependencyProperty.Register("StepSize", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(1.0));
		public double StepSize
		{
			get { return (double)GetValue(StepSizeProperty); }
			set { SetValue(StepSizeProperty, value); }
		}

		public static readonly DependencyProperty LeftIconProperty = DependencyProperty.Register("LeftIcon", typeof(ImageSource), typeof(PitchRadialSlider));
		public ImageSource LeftIcon
		{
			get { return (ImageSource)GetValue(LeftIconProperty); }
			set { SetValue(LeftIconProperty, value); }
		}

		public static readonly DependencyProperty RightIconProperty = DependencyProperty.Register("RightIcon", typeof(ImageSource), typeof(PitchRadialSlider));
		public ImageSource RightIcon
		{
			get { return (ImageSource)GetValue(RightIconProperty); }
			set { SetValue(RightIconProperty, value); }
		}

		/// <summary>
		/// MinAngle and MaxAngle default to a full turn, 0 to 360.
		/// </summary>
		public static readonly DependencyProperty MinAngleProperty = DependencyProperty.Register("MinAngle", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(0.0));
		public double MinAngle
		{
			get { return (double)GetValue(MinAngleProperty); }
			set { SetValue(MinAngleProperty, value); }
		}

		public static readonly DependencyProperty MaxAngleProperty = DependencyProperty.Register("MaxAngle", typeof(double), typeof(PitchRadialSlider), new PropertyMetadata(360.0));
		public double MaxAngle
		{
			get { return (double)GetValue(MaxAngleProperty); }
			set { SetValue(MaxAngleProperty, value); }
		}

		public static readonly DependencyProperty IsTwoWayProperty = DependencyProperty.Register("IsTwoWay", typeof(bool), typeof(PitchRadialSlider), new PropertyMetadata(false));
        public bool IsTwoWay
        {
            get { return (bool)GetValue(IsTwoWayProperty); }
            set { SetValue(IsTwoWayProperty, value); }
        }

        public static readonly DependencyProperty OnImageProperty = DependencyProperty.Register("OnImage", typeof(ImageSource), typeof(PitchRadialSlider), new PropertyMetadata(null));
        public ImageSource OnImage
        {
            get { return (ImageSource)this.GetValue(OnImageProperty); }
            set { this.SetValue(OnImageProperty, value); }
        }

        public static readonly DependencyProperty OffImageProperty = DependencyProperty.Register("OffImage", typeof(ImageSource), typeof(PitchRadialSlider), new PropertyMetadata(null));
        public ImageSource OffImage
        {
            get { return (ImageSource)this.GetValue(OffImageProperty); }
            set { this.SetValue(OffImageProperty, value); }
        }

        /// <summary>
        /// "Content" is the label until the owner sets Text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PitchRadialSlider), new PropertyMetadata("Content"));
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The default false is never reported as a change, which is why the constructor calls
        /// UpdateSlider itself.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(PitchRadialSlider), new PropertyMetadata(false, OnIsOnValueChanged, OnIsOnCoerceValue));
            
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
        /// The visual state switches first, so ToggleCommand and IsOnChanged listeners run after
        /// the control already shows its new state.
        /// </summary>
        private static void OnIsOnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PitchRadialSlider slider = (PitchRadialSlider)d;
            slider.UpdateSlider();

            slider.ToggleCommand?.Execute(slider);
            slider.IsOnChanged?.Invoke(slider, EventArgs.Empty);
        }

        /// <summary>
        /// GoToElementState looks up states in MainGrid's own visual state groups, and true plays
        /// the transitions. A state name missing from those groups leaves the look unchanged.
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
		public static readonly DependencyProperty DisableOverlayCommandProperty = DependencyProperty.Register("DisableOverlayCommand", typeof(ICommand), typeof(PitchRadialSlider));
		public ICommand DisableOverlayCommand
		{
			get { return (ICommand)this.GetValue(DisableOverlayCommandProperty); }
			set { this.SetValue(DisableOverlayCommandProperty, value); }
		}

        /// <summary>
        /// Command for doing something after the slider value has been changed from GUI.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register("ValueChangedCommand", typeof(ICommand), typeof(PitchRadialSlider));
        public ICommand ValueChangedCommand
        {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        /// <summary>
        /// Command parameter for <see cref="ValueChangedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(PitchRadialSlider));
        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }




        /// <summary>
		/// Command for doing something in response to a change in the On/Off state.
		/// </summary>
		public static readonly DependencyProperty ToggleCommandProperty = DependencyProperty.Register("ToggleCommand", typeof(ICommand), typeof(PitchRadialSlider));
        public ICommand ToggleCommand
        {
            get { return (ICommand)GetValue(ToggleCommandProperty); }
            set { SetValue(ToggleCommandProperty, value); }
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// A click on the overlay first runs DisableOverlayCommand with the clicked element as the
        /// parameter. It then raises TrialMouseLeftButtonDown with this control as sender and the
        /// original mouse arguments.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DisableOverlayCommand?.Execute(sender);
			this.TrialMouseLeftButtonDown?.Invoke(this, e);
		}

        /// <summary>
        /// A click on the label flips the inner toggle button's IsOn, acting as a larger hit area
        /// for the toggle.
        /// </summary>
        private void LabelTB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toggleImageButton.IsOn = toggleImageButton.IsOn == false ? true : false;
        }


        #endregion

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
		/// Event raised when the Trial Overlay is left clicked.
		/// </summary>
		public event MouseButtonEventHandler TrialMouseLeftButtonDown;

        /// <summary>
        /// Gauge moves and vertical slider moves both go through PitchValueChanged, so the sum is
        /// recomputed whichever input changed.
        /// </summary>
        private void radialGauge_ValueChanged(object sender, EventArgs e)
        {
			this.PitchValueChanged(e);
        }

		private void PitchSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			this.PitchValueChanged(e);
		}

		/// <summary>
		/// Listeners get the triggering arguments as-is, either plain EventArgs from the gauge or
		/// RoutedPropertyChangedEventArgs&lt;double&gt; from the slider, so they cannot rely on one
		/// type.
		/// </summary>
		private void PitchValueChanged(EventArgs e)
		{
			// The sum is rounded by coercion, for example 0.333 + 0.5 gives 0.833, stored as 0.83.
			// ValueChanged and the command run even when the stored value did not change.
			this.SliderValue = this.CircularSliderValue + this.VerticalSliderValue;

			this.ValueChanged?.Invoke(this, e);
			this.ValueChangedCommand?.Execute(this.CommandParameter);
		}
		#endregion
	}
}

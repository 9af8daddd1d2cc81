/*
 * Equalizer band slider that adds a header, an on/off flag, a dB label and an editable popup to
 * the animated slider. The dB text in IntValue is rebuilt on every Value change. The popup and its
 * text box sit inside the thumb's own template, so they are found when the thumb loads. Typed
 * numbers are filtered and applied on Enter through AnimatedValue so the knob animates, while
 * Escape or losing focus restores the formatted value and hides the popup. When
 * IsMouseOverAnimationEnabled is set, the control stays transparent until the pointer enters it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Boom3D.Controls
{
    [TemplatePart(Name = PartPopUpTextName, Type = typeof(TextBox))]
    [TemplatePart(Name = Part_ThumbName, Type = typeof(Thumb))]
    [TemplatePart(Name = PartPopUpName, Type = typeof(Border))]
    [TemplatePart(Name = PartKnobName, Type = typeof(Ellipse))]
    [TemplatePart(Name = Part_MainBorderName, Type = typeof(Grid))]
    public sealed class EqualizerSlider : AnimatedSlider
    {
        const string PartPopUpTextName = "PART_PopUpText";
        const string PartHeaderTextName = "PART_Header";
        const string PartPopUpName = "popup";

        const string Part_ThumbName = "Thumb";
        const string PartKnobName = "grip";
        const string Part_MainBorderName = "border";

        private Thumb PartThumb;
        private Border PartMainBorder;
        private Border PartPopup;

        private TextBox PartPopUpTextBox;
        private TextBlock PartHeader;

        /// <summary>
        /// This event is triggered if the Mouse hovers over the Slider Thumb
        /// </summary>
        public event MouseEventHandler SliderThumbMouseEnter;


        public event KeyEventHandler PopupKeyDown;

        static EqualizerSlider()
        {
            // The dependency properties are assigned here, in the static constructor, so they
            // exist before any instance; the default style key makes the theme style for
            // EqualizerSlider apply.
            HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(EqualizerSlider));
            
            IsOnProperty = DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(EqualizerSlider));
            IntValueProperty = DependencyProperty.Register(nameof(IntValue), typeof(string), typeof(EqualizerSlider), new PropertyMetadata("0.0dB"));
            IsMouseOverAnimationEnabledProperty = DependencyProperty.Register(nameof(IsMouseOverAnimationEnabled), typeof(bool), typeof(EqualizerSlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnIsMouseOverAnimationValueChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EqualizerSlider), new FrameworkPropertyMetadata(typeof(EqualizerSlider)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Thumb named "Thumb" and a TextBlock named "PART_Header",
            // which the mouse handlers below use without a null check. The base call has already
            // attached ExtendedSlider's drag handler to the same thumb, so the thumb's MouseEnter
            // runs both handlers.
            PartThumb = GetTemplateChild(Part_ThumbName) as Thumb;
            PartMainBorder = GetTemplateChild(Part_MainBorderName) as Border;
            PartHeader = GetTemplateChild(PartHeaderTextName) as TextBlock;

            PartThumb.Loaded += PartThumb_Loaded;
            PartThumb.MouseEnter += PartThumb_MouseEnter;

            ValueChanged += EqualizerSlider_ValueChanged;
            MouseEnter += EqualizerSlider_MouseEnter;
            MouseLeave += EqualizerSlider_MouseLeave;
            SetDbValue();
        }

        private void SetDbValue()
        {
            // Rounds to one decimal, and the double round-trip then drops a trailing zero: 2.46
            // gives "2.5dB", while 3.04 gives "3.0", then 3, so "3dB". Both the formatting and the
            // parse use the current culture.
            IntValue = Convert.ToDouble(String.Format("{0:0.0}", Value)).ToString() + "dB";
        }

        private void EqualizerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetDbValue();
        }

        /// <summary>
        /// Shows the Popup when the Mouse pointer enters the Thumb
        /// </summary>
        /// <param name="sender">PartThumb</param>
        /// <param name="e"></param>
        private void PartThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (PartPopup != null)
            {
                PartPopup.Visibility = Visibility.Visible;
            }
            SliderThumbMouseEnter?.Invoke(sender, e);
        }

        private void PartThumb_Loaded(object sender, RoutedEventArgs e)
        {
            // FindName runs against the thumb's template because these parts are not in this
            // control's template; they only exist once the thumb has loaded.
            PartPopup = PartThumb.Template.FindName(PartPopUpName, PartThumb) as Border;
            PartPopUpTextBox = PartThumb.Template.FindName(PartPopUpTextName, PartThumb) as TextBox;
            if (PartPopUpTextBox != null)
            {
                // Detaching before attaching keeps a single subscription of each handler if the
                // thumb raises Loaded more than once.
                PartPopUpTextBox.KeyDown -= PartPopUpText_KeyDown;
                PartPopUpTextBox.GotFocus -= PartPopUpTextBox_GotFocus;
                PartPopUpTextBox.LostFocus -= PartPopUpTextBox_LostFocus;
                PartPopUpTextBox.PreviewTextInput -= PartPopUpTextBox_PreviewTextInput;
                PartPopUpTextBox.KeyDown += PartPopUpText_KeyDown;
                PartPopUpTextBox.GotFocus += PartPopUpTextBox_GotFocus;
                PartPopUpTextBox.LostFocus += PartPopUpTextBox_LostFocus;
                PartPopUpTextBox.PreviewTextInput += PartPopUpTextBox_PreviewTextInput;
            }
        }

        private void PartPopUpTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the box so the user types a new number instead of editing the dB text.
            PartPopUpTextBox.Text = "";
        }

        private void PartPopUpTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PartPopUpTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));

            // Same formatting as SetDbValue, so the box shows the current value again whatever was
            // typed.
            PartPopUpTextBox.Text = Convert.ToDouble(String.Format("{0:0.0}", Value)).ToString() + "dB";
            PartPopup.Visibility = Visibility.Hidden;
        }

        private void PartPopUpTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex("[^(\\d).{0-9}.-]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The input is refused when it contains any character outside the negated class;
            // digits, '.' and '-' pass, so letters such as "dB" cannot be typed.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void PartPopUpText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrEmpty(PartPopUpTextBox.Text))
            {
                try
                {
                    // Everything except digits, '.', '+' and '-' is stripped, and the rest is
                    // parsed with the invariant culture, so "-2.5" becomes -2.5. Text that still
                    // does not parse, such as "1.2.3", throws and its message is shown. Setting
                    // AnimatedValue animates Value to the result.
                    AnimatedValue = Convert.ToDouble(System.Text.RegularExpressions.Regex.Replace(PartPopUpTextBox.Text, "[^0-9.+-]", ""), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // If focus leaves the box, its LostFocus handler rewrites the text and hides the
                // popup; the popup is then made visible again so it stays shown.
                PartPopUpTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                PartPopup.Visibility = Visibility.Visible;
            }
            else if (e.Key == Key.Escape)
            {
                // Puts back the raw Value; if the focus move below succeeds, LostFocus replaces it
                // with the dB string.
                PartPopUpTextBox.Text = Value.ToString();
                PartPopup.Visibility = Visibility.Hidden;
                PartPopUpTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
            }
            // Raised for every key, after the Enter and Escape handling.
            PopupKeyDown?.Invoke(sender, e);
        }

        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty IsOnProperty;
        public static readonly DependencyProperty IntValueProperty;
        public static readonly DependencyProperty IsMouseOverAnimationEnabledProperty;

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public string IntValue
        {
            get { return (string)GetValue(IntValueProperty); }
            set { SetValue(IntValueProperty, value); }
        }

        public bool IsMouseOverAnimationEnabled
        {
            get { return (bool)GetValue(IsMouseOverAnimationEnabledProperty); }
            set { SetValue(IsMouseOverAnimationEnabledProperty, value); }
        }

        private static void OnIsMouseOverAnimationValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EqualizerSlider)?.MouseOverToggle();
        }

        /// <summary>
        /// Enabling hides the control until the pointer enters it; disabling keeps it visible at
        /// all times.
        /// </summary>
        private void MouseOverToggle()
        {
            if (IsMouseOverAnimationEnabled)
            {
                Opacity = 0;
            }
            else
            {
                Opacity = 1;
            }
        }

        private void EqualizerSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup parts are set only once the thumb has loaded, and until then leaving does
            // nothing.
            if (PartPopUpTextBox == null)
            {
                return;
            }

            // A focused box keeps its popup open, so typing is not cut off when the pointer drifts
            // away.
            if (!PartPopUpTextBox.IsFocused)
            {
                PartPopup.Visibility = Visibility.Hidden;
            }
            // Fades out only when the pointer is not over the header.
            if (IsMouseOverAnimationEnabled && !PartHeader.IsMouseOver)
            {
                Opacity = 0;
            }
        }

        private void EqualizerSlider_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsMouseOverAnimationEnabled && !PartHeader.IsMouseOver)
            {
                Opacity = 1;
            }
        }
    }
}

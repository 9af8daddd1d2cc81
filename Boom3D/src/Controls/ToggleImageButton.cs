using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Boom3D.Controls
{
    /// <summary>
    /// Two-state image button. It shows OnImage while IsOn and OffImage otherwise; a click flips
    /// IsOn before Click and Command run, so both see the new state.
    /// </summary>
    public class ToggleImageButton : ToggleButton
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(ToggleImageButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOnValueChanged));

        public static readonly DependencyProperty OnImageProperty = DependencyProperty.Register(nameof(OnImage), typeof(ImageSource), typeof(ToggleImageButton));
        public static readonly DependencyProperty OffImageProperty = DependencyProperty.Register(nameof(OffImage), typeof(ImageSource), typeof(ToggleImageButton));

        /// <summary>
        /// Event raised when <see cref="IsOn"/> changes, by a click or from code.
        /// </summary>
        public event EventHandler IsOnChanged;

        static ToggleImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleImageButton), new FrameworkPropertyMetadata(typeof(ToggleImageButton)));
        }

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public ImageSource OnImage
        {
            get { return (ImageSource)GetValue(OnImageProperty); }
            set { SetValue(OnImageProperty, value); }
        }

        public ImageSource OffImage
        {
            get { return (ImageSource)GetValue(OffImageProperty); }
            set { SetValue(OffImageProperty, value); }
        }

        /// <summary>
        /// IsOn is the state; IsChecked only follows it so that the template can trigger on it.
        /// </summary>
        protected override void OnToggle()
        {
            IsOn = !IsOn;
        }

        private static void OnIsOnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ToggleImageButton)d;
            button.IsChecked = (bool)e.NewValue;
            button.IsOnChanged?.Invoke(button, EventArgs.Empty);
        }
    }
}

/*
 * TextBox subclass that only adds CornerRadius (default 0) and PlaceholderText for its template to
 * bind to. It also points the default style key at ExtendedTextBox so the theme style for this
 * type is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.Controls
{
    public class ExtendedTextBox : TextBox
    {
        const string PARTPlaceholderName = "PART_Placeholder";

        static ExtendedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedTextBox), new FrameworkPropertyMetadata(typeof(ExtendedTextBox)));
        }

        #region Dependency Properties
        public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius),
        typeof(ExtendedTextBox), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Null by default, so no placeholder is supplied until one is set.
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(
                nameof(PlaceholderText),
                typeof(string),
                typeof(ExtendedTextBox),
                new PropertyMetadata(null));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }
        #endregion
    }
}

/*
 * A CheckBox whose static constructor makes WPF look up its default style by the SwitchButton
 * type, so its look comes from a style keyed to that type rather than CheckBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.Controls
{
    public class SwitchButton : CheckBox
    {
        static SwitchButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SwitchButton), new FrameworkPropertyMetadata(typeof(SwitchButton)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.Click += SwitchButton_Click;
        }

        private void SwitchButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}

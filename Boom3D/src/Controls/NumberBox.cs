/*
 * Blocks every typed character that is not a digit and cancels a paste whole unless its text is
 * all digits.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Controls
{
    /// <summary>
    /// Text box that takes digits only, typed or pasted; Text stays a plain string.
    /// </summary>
    public class NumberBox : ExtendedTextBox
    {
        public NumberBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsDigits(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(typeof(string)) is string text) || !IsDigits(text))
            {
                e.CancelCommand();
            }
        }

        private static bool IsDigits(string text)
        {
            // char.IsDigit takes any Unicode decimal digit, not only 0 to 9; an empty string also
            // passes.
            return text.All(char.IsDigit);
        }
    }
}

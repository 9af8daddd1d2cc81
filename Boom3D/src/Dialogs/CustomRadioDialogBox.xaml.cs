/*
 * Shows a modal prompt for a custom radio's name and URL, filled from HTML title and message texts
 * and optional button captions. Confirming with the primary button or with Enter in the URL box
 * needs a non-empty URL. It stores the typed name, or the name box's placeholder when that is
 * blank, in CustomRadioName. The alternate and close buttons leave the name empty, and
 * ShowDialog(out) returns that name together with the URL box text.
 */
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Dialogs

{
    /// <summary>
    /// Interaction logic for CustomRadioDialogBox.xaml
    /// </summary>
    public partial class CustomRadioDialogBox
    {
        public static readonly DependencyProperty CustomRadioNameProperty =
            DependencyProperty.Register("CustomRadioName", typeof(string), typeof(DialogBox), new PropertyMetadata(""));
        public CustomRadioDialogBox(string Title, string customRadioMessage = "", string customRadioURLMessage = "",
            string? primaryText = null, string? alternateText = null)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;


            // Null captions fall back to the localized OK and Close texts, while an empty string
            // is kept as given.
            PrimaryButton.Content = primaryText ?? Loc.LocStrings.OkText;
            AlternateButton.Content = alternateText ?? Loc.LocStrings.CloseText;
            TitleTB.Html = Title;
            CustomRadioNameTB.Html = customRadioMessage;
            CustomRadioMessageTB.Html = customRadioURLMessage;
        }
        
        public string CustomRadioName
        {
            get => (string)GetValue(CustomRadioNameProperty);
            set => SetValue(CustomRadioNameProperty, value);
        }
        
        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            // With an empty URL the dialog stays open and the hint explains what is missing;
            // whitespace alone still counts as a URL here.
            if (URLTextBox.Text != "")
            {
                DialogResult = true;
                CustomRadioName = string.IsNullOrEmpty(CustomRadioNameTextBox.Text)?CustomRadioNameTextBox.PlaceholderText: CustomRadioNameTextBox.Text;
            }
            
            else
            {
                HintTB.Visibility = Visibility.Visible;
                HintTB.Text = Loc.LocStrings.CustomRadioURLMessage;
            }
        }

        private void AlternateButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // The empty name is how ShowDialog's caller tells that nothing was chosen.
            CustomRadioName = "";
        }

       
        // Displays the modal dialog and returns the dialog result
        public string ShowDialog(out string customRadioURL)
        {
            ShowDialog();
            // The URL is read however the dialog closed, so callers must check the returned name,
            // not the URL, to know whether the user confirmed.
            customRadioURL = URLTextBox.Text;
            return CustomRadioName;
        }
        
        // Drag window with click
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CustomRadioName = "";
            Close();
        }

        private void CustomRadioNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.ClearFocus();
                Keyboard.Focus(URLTextBox);
            }
        }

        private void URLTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Unlike the primary button, Enter with an empty URL shows no hint and is ignored.
            if (e.Key == Key.Enter && URLTextBox.Text != "")
            {
                Keyboard.ClearFocus();
                DialogResult = true;
                CustomRadioName = string.IsNullOrEmpty(CustomRadioNameTextBox.Text)
                    ? CustomRadioNameTextBox.PlaceholderText
                    : CustomRadioNameTextBox.Text;
            }
        }

        private void Window_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Any focus change in the window that does not land on the name box is sent to the URL
            // box, so typing goes to the URL field by default.
            if (!CustomRadioNameTextBox.IsKeyboardFocused)
            {
                URLTextBox.Focus();
            }
        }
    }
}

/*
 * Shows a modal message box with a title, an HTML message, an optional hint and one to three
 * buttons, and reports which control closed it. Each button handler records its choice in a
 * DialogResult dependency property that hides the window's own bool result. Setting that base
 * result is what closes the window. ShowDialog applies the close-button setting, runs the modal
 * loop and then returns the recorded choice.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogBox.xaml
    /// </summary>
    public partial class DialogBox
    {
        /// <summary>
        /// Defaults to CloseButton, so a dialog closed by the close button, or by any route other
        /// than the three buttons, reports CloseButton.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
        DependencyProperty.Register("DialogResult", typeof(DialogBoxResult), typeof(DialogBox), new PropertyMetadata(DialogBoxResult.CloseButton));


        /// <summary>
        /// Only read in ShowDialog, so it must be set before that call; false hides the close
        /// button.
        /// </summary>
        public bool CanShowCloseButton { get; set; } = true;

        public DialogBox(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string Title = "", string? primaryText = null, string? secondaryText = null, string? alternateText = null, string hint = "")
        {
            InitializeComponent();
            try
            {
                // Any exception here, for instance when there is no current application, is
                // swallowed and the dialog opens without an owner.
                Owner = Application.Current.MainWindow;
            }
            catch (Exception)
            {
            }

            // Primary leaves one button visible, PrimarySecondary two, and
            // PrimarySecondaryAlternate all three.
            switch (buttons)
            {
                case DialogBoxButtons.Primary:
                    SecondaryButton.Visibility = Visibility.Collapsed;
                    AlternateButton.Visibility = Visibility.Collapsed;
                    break;
                case DialogBoxButtons.PrimarySecondary:
                    AlternateButton.Visibility = Visibility.Collapsed;
                    break;
                case DialogBoxButtons.PrimarySecondaryAlternate:
                    break;
            }

            PrimaryButton.Content = primaryText ?? Loc.LocStrings.OkText;
            SecondaryButton.Content = secondaryText ?? Loc.LocStrings.CancelText;
            AlternateButton.Content = alternateText ?? Loc.LocStrings.CloseText;
            TitleTB.Html = Title;
            MessageTB.Html = message;
            HintTB.Text = hint;

            // A null or empty hint collapses the hint line so it takes no space.
            if (string.IsNullOrEmpty(hint))
            {
                HintTB.Visibility = Visibility.Collapsed;
            }
        }

        public DialogBoxResult DialogResult
        {
            get => (DialogBoxResult)GetValue(DialogResultProperty);
            set => SetValue(DialogResultProperty, value);
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting the inherited result closes the dialog; the next line stores which button
            // did it.
            base.DialogResult = true;
            DialogResult = DialogBoxResult.PrimaryButton;
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            DialogResult = DialogBoxResult.SecondaryButton;
        }

        private void AlternateButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            DialogResult = DialogBoxResult.AlternateButton;
        }

        // Displays the modal dialog and returns the dialog result
        public DialogBoxResult ShowDialog()
        {
            if (!CanShowCloseButton)
            {
                CloseButton.Visibility = Visibility.Collapsed;
            }
            base.ShowDialog();
            return DialogResult;
        }

        // Drag window with click
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogBoxResult.CloseButton;
            Close();
        }
    }
}

/*
 * Shows a modal dialog with an HTML title and message, an optional hint, a picture loaded from a
 * path, and up to three buttons. Its layout and control flow match DialogBoxWithIcon; only the
 * image control and its parameters differ. Button handlers set the base bool result to close the
 * window and store the pressed button in a typed DialogResult property. ShowDialog blocks until
 * the window closes and then returns that property, whose default is CloseButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Boom3D.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogBoxWithImage.xaml
    /// </summary>
    public partial class DialogBoxWithImage : Window
    {
        public DialogBoxWithImage(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string Title = "", string primaryText = null, string secondaryText = null, string alternateText = null, string hint = "", string imagePath = "", int imageHeight = 0, int imageWidth = 0)
        {
            InitializeComponent();

            // Buttons are hidden rather than collapsed, so their space is kept. With
            // PrimarySecondaryAlternate, or any value not listed, nothing is hidden.
            switch (buttons)
            {
                case DialogBoxButtons.Primary:
                    SecondaryButton.Visibility = Visibility.Hidden;
                    AlternateButton.Visibility = Visibility.Hidden;
                    break;
                case DialogBoxButtons.PrimarySecondary:
                    AlternateButton.Visibility = Visibility.Hidden;
                    break;
                case DialogBoxButtons.PrimarySecondaryAlternate:
                    break;
            }
            // A null label falls back to the localized OK, Cancel or Close string.
            PrimaryButton.Content = primaryText ?? Loc.LocStrings.OkText;
            SecondaryButton.Content = secondaryText ?? Loc.LocStrings.CancelText;
            AlternateButton.Content = alternateText ?? Loc.LocStrings.CloseText;
            TitleTB.Html = Title;
            MessageTB.Html = message;
            HintTB.Text = hint;
            DescriptionImage.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
            // Height and width both default to 0, which leaves the image no room, so callers need
            // to pass a size.
            DescriptionImage.Height = imageHeight;
            DescriptionImage.Width = imageWidth;
            // Whitespace-only hint text is not null or empty, so it stays visible.
            if (string.IsNullOrEmpty(hint))
            {
                HintTB.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// CloseButton is the result whenever no handler overwrites it.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register(nameof(DialogResult), typeof(DialogBoxResult), typeof(DialogBoxWithImage), new PropertyMetadata(DialogBoxResult.CloseButton));

        /// <summary>
        /// Shadows Window.DialogResult with a DialogBoxResult value. The base bool? result is still
        /// reached through base.DialogResult.
        /// </summary>
        public DialogBoxResult DialogResult
        {
            get { return (DialogBoxResult)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            // Assigning the base result ends the modal loop. The typed value set on the next line
            // belongs to the same handler, so ShowDialog sees it.
            base.DialogResult = true;
            this.DialogResult = DialogBoxResult.PrimaryButton;
        }
        void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            this.DialogResult = DialogBoxResult.SecondaryButton;
        }

        void AlternateButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = true;
            this.DialogResult = DialogBoxResult.AlternateButton;
        }

        /// <summary>
        /// Because this method hides rather than overrides, a caller holding only a Window
        /// reference gets the base bool? ShowDialog and not the pressed button.
        /// </summary>
        public new DialogBoxResult ShowDialog()
        {
            base.ShowDialog();
            return this.DialogResult;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // This path skips the base result and leaves the typed result as CloseButton.
            this.DialogResult = DialogBoxResult.CloseButton;
            this.Close();
        }
    }
}

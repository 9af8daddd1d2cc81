/*
 * Shows a modal message dialog that renders its title and message as HTML, can show a hint,
 * displays an icon loaded from a path, and has one to three labelled buttons. The constructor
 * chooses which buttons are visible and fills in their labels before the window is shown. Each
 * button handler sets the base bool result, which closes the window, and records which button was
 * pressed in a typed DialogResult property. The typed ShowDialog waits for the window to close and
 * then returns that property, which is CloseButton unless a button handler changed it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Boom3D.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogBoxWithIcon.xaml
    /// </summary>
    public partial class DialogBoxWithIcon : Window
    {
        public DialogBoxWithIcon(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string Title = "", string primaryText = null, string secondaryText = null, string alternateText = null, string hint = "", string iconPath = "", int iconHeight = 0, int iconWidth = 0)
        {

            InitializeComponent();

            // Hidden keeps each button's layout slot, so the buttons left visible do not move.
            // PrimarySecondaryAlternate, or any enum value not listed here, leaves all three
            // buttons visible.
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
            // When a label is null, the localized OK, Cancel or Close text is used instead.
            PrimaryButton.Content = primaryText ?? Loc.LocStrings.OkText;
            SecondaryButton.Content = secondaryText ?? Loc.LocStrings.CancelText;
            AlternateButton.Content = alternateText ?? Loc.LocStrings.CloseText;
            TitleTB.Html = Title;
            MessageTB.Html = message;
            HintTB.Text = hint;
            IconImage.Source = new BitmapImage(new Uri(iconPath, UriKind.RelativeOrAbsolute));
            // With the default size of 0 the icon takes no space, so a caller that wants an icon
            // must pass both dimensions.
            IconImage.Height = iconHeight;
            IconImage.Width = iconWidth;
            // The hint is hidden only when it is null or empty; text made only of spaces still
            // shows.
            if(string.IsNullOrEmpty(hint))
            {
                HintTB.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The registered default is the value ShowDialog returns when no handler assigns one.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register(nameof(DialogResult), typeof(DialogBoxResult), typeof(DialogBoxWithIcon), new PropertyMetadata(DialogBoxResult.CloseButton));

        /// <summary>
        /// Hides Window.DialogResult (a bool?). Code in this class uses base.DialogResult when it
        /// means the window's own result.
        /// </summary>
        public DialogBoxResult DialogResult 
        { 
            get { return (DialogBoxResult)GetValue(DialogResultProperty); } 
            set { SetValue(DialogResultProperty, value); } 
        }

        void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting the base result closes the modal window. The typed result is assigned in the
            // same handler, so it is already set when ShowDialog reads it.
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
        /// This method is declared with new, so it runs only when called through a
        /// DialogBoxWithIcon reference. A call through a Window reference runs the base ShowDialog,
        /// which returns bool?.
        /// </summary>
        public new DialogBoxResult ShowDialog()
        {
            base.ShowDialog();
            return this.DialogResult;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which this event guarantees, so the
            // borderless window can be dragged by its grid.
            DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The base result is never set on this path, and the typed result reports CloseButton.
            this.DialogResult = DialogBoxResult.CloseButton;
            this.Close();
        }
    }
}

/*
 * Shows a modal dialog, owned by the main window, in which the user enters hours, minutes and
 * seconds. It returns the entry as a TimeSpan. The constructor sets the button visibility, labels,
 * HTML title and message, and hint, in the same way as the other dialogs. The primary button fills
 * blank fields with "0" when another field has text and then builds the TimeSpan. The other
 * buttons and the close button leave the result untouched. ShowDialog returns the DialogResult
 * property, which is TimeSpan.Zero unless the primary button has set it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.Dialogs;
/// <summary>
/// Interaction logic for TimerDialog.xaml
/// </summary>
public partial class TimerDialog : Window
{
    public TimerDialog(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string Title = "", string primaryText = null, string secondaryText = null, string alternateText = null, string hint = "")
    {
        InitializeComponent();
        // Owner is read from Application.Current.MainWindow when the dialog is built, so the
        // dialog belongs to whichever window is main at that moment.
        this.Owner = Application.Current.MainWindow;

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
        PrimaryButton.Content = primaryText ?? Loc.LocStrings.OkText;
        SecondaryButton.Content = secondaryText ?? Loc.LocStrings.CancelText;
        AlternateButton.Content = alternateText ?? Loc.LocStrings.CloseText;
        TitleTB.Html = Title;
        MessageTB.Html = message;
        HintTB.Text = hint;

        if (string.IsNullOrEmpty(hint))
        {
            HintTB.Visibility = Visibility.Hidden;
        }
    }
    /// <summary>
    /// Hides Window.DialogResult. It holds the entered duration and not a bool.
    /// </summary>
    public TimeSpan DialogResult
    {
        get { return (TimeSpan)GetValue(DialogResultProperty); }
        set { SetValue(DialogResultProperty, value); }
    }

    /// <summary>
    /// TimeSpan.Zero is what ShowDialog returns when the primary handler never assigns a value.
    /// </summary>
    public static readonly DependencyProperty DialogResultProperty =
        DependencyProperty.Register(nameof(DialogResult), typeof(TimeSpan), typeof(TimerDialog), new PropertyMetadata(TimeSpan.Zero));

    void PrimaryButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting the base result closes the window once this handler finishes. The TimeSpan below
        // is computed first, so ShowDialog reads it.
        base.DialogResult = true;
        // The three checks run in order, and the later ones see the "0" already written. For
        // example, with only seconds set to "30", hours becomes "0" and then minutes becomes "0",
        // giving 0:00:30.
        if (string.IsNullOrWhiteSpace(NumberboxHours.Text))
        {
            if (!string.IsNullOrWhiteSpace(NumberboxMinutes.Text) ||
                !string.IsNullOrWhiteSpace(NumberboxSeconds.Text))
            {
                NumberboxHours.Text = "0";
            }
        }

        if (string.IsNullOrWhiteSpace(NumberboxMinutes.Text))
        {
            if (!string.IsNullOrWhiteSpace(NumberboxHours.Text) ||
                !string.IsNullOrWhiteSpace(NumberboxSeconds.Text))
            {
                NumberboxMinutes.Text = "0";
            }
        }

        if (string.IsNullOrWhiteSpace(NumberboxSeconds.Text))
        {
            if (!string.IsNullOrWhiteSpace(NumberboxHours.Text) ||
                !string.IsNullOrWhiteSpace(NumberboxMinutes.Text))
            {
                NumberboxSeconds.Text = "0";
            }
        }

        // When all three fields were blank, none of them gets a "0", this test fails, and the
        // result keeps its previous value.
        if (!string.IsNullOrWhiteSpace(NumberboxHours.Text) && !string.IsNullOrWhiteSpace(NumberboxMinutes.Text) && !string.IsNullOrWhiteSpace(NumberboxSeconds.Text))
        {
            // The TimeSpan constructor carries overflow into larger units. For example, hours "0",
            // minutes "90" and seconds "0" give 1:30:00.
            DialogResult = new TimeSpan(Convert.ToInt32(NumberboxHours.Text), Convert.ToInt32(NumberboxMinutes.Text), Convert.ToInt32(NumberboxSeconds.Text));
        }
    }
    /// <summary>
    /// Closes without touching the TimeSpan, so ShowDialog returns whatever DialogResult already
    /// holds.
    /// </summary>
    void SecondaryButton_Click(object sender, RoutedEventArgs e)
    {
        base.DialogResult = true;
    }

    void AlternateButton_Click(object sender, RoutedEventArgs e)
    {
        base.DialogResult = true;
    }

    /// <summary>
    /// A call through a Window reference runs the base bool? ShowDialog instead, because this
    /// method is declared with new.
    /// </summary>
    public new TimeSpan ShowDialog()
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
        // Neither result is assigned here, so the returned TimeSpan is whatever DialogResult
        // holds.
        this.Close();
    }
}

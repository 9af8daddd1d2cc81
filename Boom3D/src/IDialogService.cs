/*
 * Declares three dialog calls that share the message, button layout, title, hint and three button
 * captions, with identical defaults; the icon and image variants each add a path plus a height and
 * a width.
 */
namespace Boom3D
{
    /// <summary>
    /// Shows the app's dialog boxes and returns the button the user chose (DialogBoxService).
    /// </summary>
    public interface IDialogService
    {
        DialogBoxResult ShowDialog(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint = "", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close");

        /// <summary>
        /// By default the path is empty and both sizes are 0.
        /// </summary>
        DialogBoxResult ShowDialogWithIcon(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint = "", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close", string iconPath = "", int iconHeight = 0, int iconWidth = 0);

        /// <summary>
        /// Same defaults as the icon variant: an empty path and sizes of 0.
        /// </summary>
        DialogBoxResult ShowDialogWithImage(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint = "", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close", string imagePath = "", int imageHeight = 0, int imageWidth = 0);
    }
}

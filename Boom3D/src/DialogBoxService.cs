using Boom3D.Dialogs;
using System;

namespace Boom3D
{
    /// <summary>
    /// Every method builds a new dialog per call and returns its result. No dialog instance is kept
    /// between calls.
    /// </summary>
    class DialogBoxService : IDialogService
    {
        public DialogBoxResult ShowDialog(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint="", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close")
        {
            // Value is read straight away, so the dialog is still constructed on every call.
            var dialogBox = new Lazy<DialogBox>(()=> 
                        new DialogBox(message, buttons, title, primaryButtonText, secondaryButtonText, alternateButtonText, hint));

            return dialogBox.Value.ShowDialog();
        }

        public DialogBoxResult ShowDialogWithIcon(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint="", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close", string iconPath="", int iconHeight = 0, int iconWidth = 0)
        {
            // Arguments are positional, and hint goes after the button texts in the dialog
            // constructor. Keep this order when changing either signature.
            var dialogBoxWithIcon = new DialogBoxWithIcon(message, buttons, title, primaryButtonText, secondaryButtonText, alternateButtonText, hint, iconPath , iconHeight, iconWidth);
            return dialogBoxWithIcon.ShowDialog();
        }

        public DialogBoxResult ShowDialogWithImage(string message, DialogBoxButtons buttons = DialogBoxButtons.PrimarySecondary, string title = "", string hint="", string primaryButtonText = "Ok", string secondaryButtonText = "Cancel", string alternateButtonText = "Close", string imagePath="", int imageHeight = 0, int imageWidth = 0)
        {
            // Same argument order as ShowDialogWithIcon, with the image path and size in place of
            // the icon.
            var dialogBoxWithImage = new DialogBoxWithImage(message, buttons, title, primaryButtonText, secondaryButtonText, alternateButtonText, hint, imagePath , imageHeight, imageWidth);
            return dialogBoxWithImage.ShowDialog();
        }
    }

}

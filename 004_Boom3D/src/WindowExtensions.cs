using System.Windows;

namespace Boom3D
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window, restores it when minimised and gives it the focus.
        /// </summary>
        public static void ShowAndFocus(this Window window)
        {
            if (window == null)
                return;
            window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            window.Focus();
        }
    }
}

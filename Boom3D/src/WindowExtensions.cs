using System.Windows;
using System.Windows.Navigation;
using Boom3D.Views;

namespace Boom3D
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window, restores it when minimised and gives it the focus.
        /// </summary>
        public static void ShowAndFocus(this Window window)
        {
            window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            window.Focus();
        }

        /// <summary>
        /// Returns to the main page (the one already built, else a new one) and clears the pages
        /// visited since from the back history.
        /// </summary>
        public static void GoBackToMainPage(this NavigationService navigationService)
        {
            NavigatedEventHandler clearHistory = null;
            clearHistory = (sender, e) =>
            {
                navigationService.Navigated -= clearHistory;
                while (navigationService.RemoveBackEntry() != null) { }
            };
            navigationService.Navigated += clearHistory;
            navigationService.Navigate(MainPage.Instance ?? new MainPage());
        }
    }
}

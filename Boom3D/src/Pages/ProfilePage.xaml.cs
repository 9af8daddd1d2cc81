/*
 * Profile page for a signed-in user. It offers logout, which shows the progress ring and runs the
 * view model's logout command. It also opens the account's web profile in the default browser.
 * When the view model reports a result, the ring is hidden, and the page returns to the main page
 * only on success.
 */
using Boom3D.Helpers;
using Boom3D.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    public partial class ProfilePage : BasePage
    {
        ProfileViewModel viewModel;
        public ProfilePage() : base()
        {
            InitializeComponent();
            this.viewModel = ServiceProvider.Get<ProfileViewModel>();
            this.DataContext = viewModel;

            this.viewModel.ResponseReceived += (isSuccess) =>
            {
                progressRing.Visibility = Visibility.Hidden;
                // A failed logout leaves the user on this page.
                if (isSuccess)
                {
                    NavigationService.GoBackToMainPage();
                }
            };
        }
        
        private void OnLogoutClick(object sender, RoutedEventArgs e)
        {
            progressRing.Visibility = Visibility.Visible;
            viewModel.LogoutCommand?.Execute(null);
        }        

        /// <summary>
        /// Async void because this is a click handler; the browser launch is awaited inside it.
        /// </summary>
        private async void OnManageAccountClick(object sender, RoutedEventArgs e)
        {
            await LibraryHelper.StartDefaultBrowserAsync(viewModel.ProfileWebUrl);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }
    }
}

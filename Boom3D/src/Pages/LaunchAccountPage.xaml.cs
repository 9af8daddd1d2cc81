/*
 * Entry page of the account flow. Sign up, log in and unlock each open CheckAccountPage in a
 * different AccountPage mode, and that mode travels on to the view model of the email check.
 */
using Boom3D.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    public partial class LaunchAccountPage : BasePage
    {
        public LaunchAccountPage()
        {
            InitializeComponent();
            this.DataContext = ServiceProvider.Get<LaunchAccountViewModel>();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private void OnSignUpBtnClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckSignup));
        }

        private void OnLoginBtnClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckLogin));
        }

        private void OnUnlockBtnClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckUnlock));
        }
    }
}

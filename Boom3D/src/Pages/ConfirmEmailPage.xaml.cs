/*
 * Page that asks the user to confirm their email. From here they can resend the confirmation or go
 * on to sign in. The email given to the constructor is stored on the view model, and any response
 * from the view model hides the progress ring.
 */
using Boom3D.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    public partial class ConfirmEmailPage : BasePage
    {
        ConfirmEmailViewModel viewModel;

        public ConfirmEmailPage(string email) : base()
        {
            InitializeComponent();
            this.viewModel = ServiceProvider.Get<ConfirmEmailViewModel>();
            this.DataContext = viewModel;

            viewModel.Email = email;
            // The ring is hidden on both success and failure.
            viewModel.ResponseReceived += (isSuccess) =>
            {
                progressRing.Visibility = Visibility.Hidden;
            };
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private void OnShowSignInClick(object sender, RoutedEventArgs e)
        {
            // Sign-in opens with the same email, plus a message saying the account already exists.
            NavigationService.Navigate(new LoginPage(viewModel.Email, Loc.LocStrings.AccountAlreadyExistMessage));
        }

        private void ResendEmailBtn_Click(object sender, RoutedEventArgs e)
        {
            progressRing.Visibility = Visibility.Visible;
            // The ring stays on until the view model raises ResponseReceived.
            viewModel.ResendEmailCommand?.Execute(null);
        }
    }
}

/*
 * Runs a password-reset form: the send button shows a progress ring and runs the view model's
 * reset command, any response hides the ring, and the login button opens a login page with the
 * current email.
 */
using Boom3D.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    public partial class ForgotPasswordPage : BasePage
    {
        ForgotPasswordViewModel viewModel;

        /// <summary>
        /// The email prefills the reset form through the Email binding.
        /// </summary>
        public ForgotPasswordPage(string email) : base()
        {
            InitializeComponent();
            this.viewModel = ServiceProvider.Get<ForgotPasswordViewModel>();
            this.DataContext = viewModel;

            viewModel.Email = email;
            // Hides the ring on success and failure alike. No navigation follows.
            viewModel.ResponseReceived += (isSuccess) =>
            {
                progressRing.Visibility = Visibility.Hidden;
            };
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private void FPSendBtn_Click(object sender, RoutedEventArgs e)
        {
            progressRing.Visibility = Visibility.Visible;
            // The ring is shown first so it is already visible if a response arrives at once.
            viewModel.ForgotPasswordCommand?.Execute(null);
        }

        private void FPLoginBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes the email now in the form, which the user may have edited, and an empty
            // account-type message.
            NavigationService.Navigate(new LoginPage(viewModel.Email, ""));
        }
    }
}

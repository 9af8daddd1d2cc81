/*
 * Code-behind for the sign-up page. It resolves its view model, seeds it with the given email, and
 * shows the given message in a text block. Password boxes forward their contents to view-model
 * commands on each change. A successful sign-up moves on to email confirmation.
 */
using Boom3D.Controls;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    /// <summary>
    /// Interaction logic for SignupPage.xaml
    /// </summary>
    public partial class SignupPage : BasePage
    {
        private readonly SignupPageViewModel viewModel;
        public SignupPage(string email, string msg)
        {
            InitializeComponent();
            viewModel = ServiceProvider.Get<SignupPageViewModel>();
            DataContext = viewModel;
            viewModel.Email = email;
            acctTypeMsgTb.Text = msg;
            // A WPF PasswordBox's Password can't be data-bound, so each change is pushed to the
            // view model by hand.
            suPasswordtb.PasswordChanged += (s, e) => viewModel.PasswordChangedCommand.Execute(suPasswordtb.Password);
            suCPasswordtb.PasswordChanged += (s, e) => viewModel.ConfirmPasswordChangedCommand.Execute(suCPasswordtb.Password);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private async void SignUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // On false the page stays put; the confirmation page gets the text currently in the
            // email box.
            if (await viewModel.Signup())
                NavigationService.Navigate(new ConfirmEmailPage(suEmailtb.Text));
        }
    }
}

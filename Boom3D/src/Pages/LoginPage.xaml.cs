/*
 * Login page for an email account. The constructor wires the view model first and sets the email
 * last. It also passes password edits on to the view model, and on a successful login it returns
 * to the main page. If the purchase state after login is Refund or Overdraft, a dialog opens over
 * the main page, and the overdraft dialog offers a link to support. The login button only shows
 * the progress ring; the view model's events hide it again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Store;
using Boom3D.ViewModels;
using Foundation.AccountApi;

namespace Boom3D.Pages
{
    public partial class LoginPage : BasePage
    {
        LoginPageViewModel viewModel;
        public LoginPage(string email, string msg) : base()
        {
            InitializeComponent();
            this.viewModel = ServiceProvider.Get<LoginPageViewModel>();
            this.DataContext = viewModel;

            viewModel.AccountTypeMsg = msg;
            // PasswordBox.Password cannot be data-bound in WPF, so each change is forwarded to the
            // view model through a command.
            Passwordtb.PasswordChanged += (s, e) => viewModel.PasswordChangedCommand.Execute(Passwordtb.Password);

            viewModel.ResponseReceived += (isSuccess) =>
            {
                progressRing.Visibility = Visibility.Hidden;
            };

            // Navigation happens before any dialog, so the dialog opens over the main page.
            viewModel.LoginSuccess += (PurchaseState purchaseState) =>
            {
                NavigationService.GoBackToMainPage();
                progressRing.Visibility = Visibility.Hidden;

                if(purchaseState == PurchaseState.Refund)
                {
                    var dialogBox = new DialogBox(Loc.LocStrings.RefundText,
                        DialogBoxButtons.Primary,
                        Loc.LocStrings.OopsText);
                    dialogBox.ShowDialog();
                }
                else if (purchaseState == PurchaseState.Overdraft)
                {
                    var dialogBox = new DialogBox(Loc.LocStrings.OverdraftText,
                        DialogBoxButtons.PrimarySecondary,
                        Loc.LocStrings.OopsText,
                        null,
                        Loc.LocStrings.ContactSupportText);
                    // The secondary button, contact support, opens the help URL.
                    if (dialogBox.ShowDialog() == DialogBoxResult.SecondaryButton)
                    {
                        LibraryHelper.LaunchUri(Constants.HelpUrl);
                    }
                }
            };

            // The email is assigned after the handlers are wired, so they are in place before the
            // view model holds any data.
            this.viewModel.Email = email;
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private void ForgetPwBtn_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ForgotPasswordPage(viewModel.Email));
        }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            // The ring is hidden again by either the ResponseReceived handler or the LoginSuccess
            // handler.
            progressRing.Visibility = Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBackToMainPage();
        }
    }
}

/*
 * Email-check step of the account flow: the user types an email, the view model checks it, and the
 * status it reports picks the next page. The private constructor wires the view model and
 * subscribes to its two events. The public constructor also records which AccountPage mode started
 * the check. A click shows the progress ring and runs the async check command, then StatusResponse
 * hides the ring and navigates to login, signup or social sign-in.
 */
using Boom3D.Helpers;
using Boom3D.ViewModels;
using Foundation.AccountApi;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace Boom3D.Pages
{
    public partial class CheckAccountPage : BasePage
    {
        readonly CheckAccountPageViewModel viewModel;
        /// <summary>
        /// This constructor is private, so every instance goes through the public one and has an
        /// AccountPage mode set.
        /// </summary>
        private CheckAccountPage() : base()
        {
            InitializeComponent();
            
            this.viewModel = ServiceProvider.Get<CheckAccountPageViewModel>();
            this.DataContext = viewModel;

            this.viewModel.ResponseReceived += StatusResponse;
            viewModel.SocialLoginViewModel.ResponseReceived += OnSocialSignInComleted;
        }

        
        public CheckAccountPage(AccountPage accountPage) : this()
        {
            this.viewModel.AccountPage = accountPage;
        }

        private void StatusResponse(EmailStatus status)
        {
            progressRing.Visibility = Visibility.Hidden;
            switch (status)
            {
                case EmailStatus.ExistNotConfirmed:
                case EmailStatus.ExistConfirmedNotPwd:
                case EmailStatus.NotExistConfirmed:
                    // The email comes from the text box, not from the view model.
                    NavigationService.Navigate(new LoginPage(checkEmailTb.Text, viewModel.AccountTypeMessage));
                    break;
                case EmailStatus.NotExist:
                case EmailStatus.ExpiredRequestPasswordReset:
                    NavigationService.Navigate(new SignupPage(checkEmailTb.Text, viewModel.AccountTypeMessage));
                    break;
                case EmailStatus.ExistConfirmedGoogle:
                    NavigationService.Navigate(new SocialLoginPage(AccountType.Google));
                    break;
                case EmailStatus.ExistConfirmedFacebook:
                    NavigationService.Navigate(new SocialLoginPage(AccountType.Facebook));
                    break;
                // Any other status keeps the user on this page with the ring hidden.
                default:
                    break;
            }
        }

        void OnSocialSignInComleted(Boolean status)
        {
            if (status)
            {
                // A failed social sign-in keeps this page open.
                NavigationService.GoBackToMainPage();
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private async void OnCheckEmailBtnClick(object sender, RoutedEventArgs e)
        {
            // Without a connection this returns before the ring is shown, so nothing needs hiding.
            if (!LibraryHelper.IsInternetAvailablePrompt())
                return;

            progressRing.Visibility = Visibility.Visible;
            // The ring stays visible until StatusResponse hides it.
            await viewModel.CheckEmailCommand?.ExecuteAsync(null);
        }
    }
}

/*
 * Code-behind for a social sign-in page. It resolves its view model, sets the account type passed
 * in, and subscribes in the constructor to the view model's response event. Dragging the title bar
 * moves the window.
 */
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    /// <summary>
    /// Interaction logic for SocialLoginPage.xaml
    /// </summary>
    public partial class SocialLoginPage : BasePage
    {
        private readonly SocialLoginViewModel viewModel;
        public SocialLoginPage(AccountType accountType)
        {
            InitializeComponent();
            viewModel = ServiceProvider.Get<SocialLoginViewModel>();
            DataContext = viewModel;
            viewModel.AccountType = accountType;

            // Only a successful social sign-in leaves this page.
            viewModel.ResponseReceived += (isSuccess) =>
            {
                if (isSuccess)
                    NavigationService.GoBackToMainPage();
            };
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }
    }
}

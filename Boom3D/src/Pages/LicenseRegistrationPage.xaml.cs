/*
 * Page for entering a license key. It reacts to two view model events. UnlockSuccess replaces this
 * page with MainPage. ResponseReceived shows a dialog when the registration status or the purchase
 * state reports overdraft, blocked or refunded. Skip also opens MainPage but leaves this page in
 * history, and the hide button closes the whole app.
 */
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Store;
using Boom3D.ViewModels;
using Boom3D.Views;
using Foundation.AccountApi;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Pages
{
    public partial class LicenseRegistrationPage : BasePage
    {
        readonly LicenseRegViewModel viewModel;
        public LicenseRegistrationPage() : base()
        {
            InitializeComponent();

            this.viewModel = ServiceProvider.Get<LicenseRegViewModel>();
            this.DataContext = viewModel;

            viewModel.UnlockSuccess += Viewmodel_UnlockSuccess;
            viewModel.ResponseReceived += ViewModel_ResponseReceived;
        }

        private void ViewModel_ResponseReceived(PurchaseState state, RegisterKeyStatus status)
        {
            // Checks run in this order. If status is Blocked and state is Overdraft, the overdraft
            // dialog is the one shown. A match on either the status or the state is enough.
            if (status == RegisterKeyStatus.BlockedOverdraft || state == PurchaseState.Overdraft)
            {
                var dialogBox = new DialogBox(Loc.LocStrings.OverdraftRegText,
                    DialogBoxButtons.PrimarySecondary,
                    Loc.LocStrings.OverdraftRegTitle,
                    null,
                    Loc.LocStrings.ContactSupportText);
                // The secondary button is labelled contact support and opens the help URL; the
                // primary button just closes the dialog.
                if (dialogBox.ShowDialog() == DialogBoxResult.SecondaryButton)
                {
                    LibraryHelper.LaunchUri(Constants.HelpUrl);
                }
            }
            else if (status == RegisterKeyStatus.Blocked || state == PurchaseState.Blocked)
            {
                var dialogBox = new DialogBox(Loc.LocStrings.KeyBockedMsg,
                    DialogBoxButtons.PrimarySecondary,
                    Loc.LocStrings.KeyBlockedTitle,
                    null,
                    Loc.LocStrings.ContactSupportText);
                if (dialogBox.ShowDialog() == DialogBoxResult.SecondaryButton)
                {
                    LibraryHelper.LaunchUri(Constants.HelpUrl);
                }
            }
            else if (status == RegisterKeyStatus.Refunded || state == PurchaseState.Refund)
            {
                // This dialog has a single button, so its result is ignored.
                var dialogBox = new DialogBox(Loc.LocStrings.RefundText,
                    DialogBoxButtons.Primary,
                    Loc.LocStrings.OopsText);
                dialogBox.ShowDialog();
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveAppWindow();
        }

        private void OnSkipBtnClick(object sender, RoutedEventArgs e)
        {
            // Skip keeps this page in the back history, unlike a successful unlock.
            NavigationService.Navigate(new MainPage());
        }

        private void Viewmodel_UnlockSuccess()
        {
            // RemoveBackEntry drops the most recent journal entry, so the page that led here can
            // no longer be reached by going back after the unlock.
            if (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
            NavigationService.Navigate(new MainPage());
        }

        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            // This ends the whole application, not just the page.
            System.Windows.Application.Current.Shutdown();
        }
    }
}

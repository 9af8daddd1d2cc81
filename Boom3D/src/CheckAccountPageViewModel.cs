/*
 * Checks an entered email against the account service and turns the returned EmailStatus into a
 * localized message, with wording that depends on which AccountPage is showing. CheckEmail runs as
 * a generated command: it awaits IUserAccount.CheckAccount, puts network or null failures in
 * ServerResponse and account states in AccountTypeMessage, then raises ResponseReceived with the
 * status so the view can react. An empty or null Email skips the service call and reports
 * NullResponse straight away.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using Foundation.AccountApi;
namespace Boom3D
{
    public partial class CheckAccountPageViewModel : ObservableObject
    {
        public Settings Settings { get; }
        private readonly IUserAccount userAccount;
        private readonly IStore store;
        [ObservableProperty]
        private bool isProgressVisible;

        [ObservableProperty]
        private string serverResponse;
        [ObservableProperty]
        private string accountTypeMessage;
        [ObservableProperty]
        private string email;
        [ObservableProperty]
        private AccountPage accountPage;

        /// <summary>
        /// Raised exactly once per CheckEmail run, after any message property has been set, so
        /// handlers already see the updated text.
        /// </summary>
        public event Action<EmailStatus> ResponseReceived;
        public SocialLoginViewModel SocialLoginViewModel { get; }

        public CheckAccountPageViewModel(IUserAccount userAccount, IStore store, Settings settings, SocialLoginViewModel socialLoginViewModel)
        {
            this.userAccount = userAccount;
            this.store = store;
            Settings = settings;
            SocialLoginViewModel = socialLoginViewModel;
        }

        [RelayCommand]
        private async Task CheckEmail()
        {
            if (!string.IsNullOrEmpty(Email))
            {
                EmailStatus res = await userAccount.CheckAccount(Email);

                // Statuses without a case here leave both message properties as they were, but
                // ResponseReceived is still raised with them below.
                switch (res)
                {
                    case EmailStatus.NoNetwork:
                    case EmailStatus.NullResponse:
                        ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
                        break;

                    case EmailStatus.NotRegister:
                        // The same status is worded differently when the page is CheckSignup than
                        // on any other page.
                        AccountTypeMessage = AccountPage == AccountPage.CheckSignup ? Loc.LocStrings.AccountDoesNotExistMessage : Loc.LocStrings.BoomNotRegisteredMessage;
                        break;

                    case EmailStatus.ExistWithoutPass:
                        AccountTypeMessage = Loc.LocStrings.AccountExistWithoutPasswordMessage;
                        break;

                    case EmailStatus.Mac_Purchased_NotRegister:
                        // Days left are a 30-day allowance minus DaysUsed, with one extra day on
                        // first run; e.g. not first run and DaysUsed 12 gives 30 - 12 = 18.
                        int macPurchasedTrailDaysLeft = (Settings.IsFirstRun ? 31 : 30) - store.License.DaysUsed;
                        AccountTypeMessage = $"{Loc.LocStrings.BoomMacPurchasedMessage} {macPurchasedTrailDaysLeft} {Loc.LocStrings.DaysText}";
                        break;

                    case EmailStatus.Boom_AA_Purchased:
                        AccountTypeMessage = Loc.LocStrings.BoomAlreadyPurchasedMessage;
                        break;

                    case EmailStatus.Boom_Trial_NotPurchased:
                        // Only the CheckUnlock page shows the remaining trial days, using the same
                        // 30/31-day rule as above; every other page gets the already-exists
                        // message.
                        if (AccountPage == AccountPage.CheckUnlock)
                        {
                            int trailDaysLeft = (Settings.IsFirstRun ? 31 : 30) - store.License.DaysUsed;
                            AccountTypeMessage = $"{Loc.LocStrings.BoomNotPurchasedMessage} {trailDaysLeft} {Loc.LocStrings.DaysText}";
                            break;
                        }
                        else
                        {
                            AccountTypeMessage = Loc.LocStrings.AccountAlreadyExistMessage;
                        }

                        break;
                }
                ResponseReceived?.Invoke(res);
            }
            else
            {
                // An empty email is reported as NullResponse, so listeners handle it the same way
                // as a failed server reply.
                ResponseReceived?.Invoke(EmailStatus.NullResponse);
            }
        }
    }
}

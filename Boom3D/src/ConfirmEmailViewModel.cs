/*
 * Resends the account verification email for the current Email and reports the outcome.
 * ResendEmail awaits the service call, sets ResendStatus to either the sent-to text or a generic
 * error, and raises ResponseReceived with the success flag. It then records a confirmation-screen
 * analytics event that carries the resend action and the license's DaysUsed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalnoZa.Logger;
using Foundation.Core;
using Foundation.AccountApi;

namespace Boom3D
{
    public partial class ConfirmEmailViewModel : ObservableObject
    {
        private readonly IUserAccount userAccount;
        private readonly IStore store;
        private readonly IAnalytics analytics;

        [ObservableProperty]
        private string resendStatus;
        [ObservableProperty]
        private string email;

        public event Action<bool> ResponseReceived;

        public ConfirmEmailViewModel(IUserAccount userAccount, IStore store, IAnalytics analytics)
        {
            this.userAccount = userAccount;
            this.store = store;
            this.analytics = analytics;
        }

        [RelayCommand]
        private async Task ResendEmail()
        {
            var resendResult = await userAccount.ResendVerificationEmail(Email);
            if (resendResult.IsSuccess)
            {
                // EmailSentText is a format string, and the address fills its placeholder.
                ResendStatus = string.Format(Loc.LocStrings.EmailSentText, Email);
            }
            else
            {
                ResendStatus = Loc.LocStrings.NullResponseErrorMessage;
            }

            ResponseReceived?.Invoke(resendResult.IsSuccess);
            // The analytics event is recorded on both success and failure, after listeners have
            // been notified.
            var parameters = new Dictionary<string, object>
            {
                { LogConstant.Property.Action, LogConstant.UserAction_ResendEmail },
                { LogConstant.Property.Days, store.License.DaysUsed }
            };
            analytics.RecordEvent(LogConstant.Event.ConfirmationScreen, parameters);
        }

    }
}

/*
 * Sends a password-reset request for the entered email through the account service. It turns the
 * outcome into a localized message in ServerResponse and raises ResponseReceived with the success
 * flag. It then records a login analytics event tagged with the send-forgot-password action.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using Foundation.Common;
using JalnoZa.Logger;
using Loc;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Boom3D
{
    partial class ForgotPasswordViewModel:ObservableObject
    {
        readonly IUserAccount userAccount;
        readonly IAnalytics analytics;

        [ObservableProperty]
        string? serverResponse;

        [ObservableProperty]
        string? email;

        public event Action<bool>? ResponseReceived;

        public ForgotPasswordViewModel(IUserAccount userAccount, IAnalytics analytics)
        {
            this.userAccount = userAccount;
            this.analytics = analytics;
        }

        [RelayCommand]
        async Task ForgotPassword()
        {
            var result = await userAccount.ForgotPassword(Email);
            if (result.IsSuccess)
            {
                ServerResponse = LocStrings.Forgot_Password_Instructions_Sent;
            }
            else
            {
                ServerResponse = LocStrings.NullResponseErrorMessage;
            }

            // Raised after ServerResponse is set, so handlers already see the final message; the
            // analytics event below is recorded whether the request succeeded or failed.
            ResponseReceived?.Invoke(result.IsSuccess);

            var props = new Dictionary<string, object>
            {
                { LogConstant.Property.Action, LogConstant.UserAction_SendForgotPassword }
            };

            analytics.RecordEvent(LogConstant.Event.Login, props);
        }
    }
}

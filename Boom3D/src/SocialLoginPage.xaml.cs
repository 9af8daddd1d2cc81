using Boom3D.Store;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;
using Loc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D
{
    partial class LoginPageViewModel : ObservableObject
    {
        
        readonly IStore store;
        readonly IUserAccount userAccount;
        readonly IAnalytics analytics;

        [ObservableProperty]
        string? password;

        [ObservableProperty]
        string? email;

        [ObservableProperty]
        string? serverResponse;

        [ObservableProperty]
        string? accountTypeMsg;

        public event Action<bool>? ResponseReceived;
        public event Action<PurchaseState>? LoginSuccess;
   
        public LoginPageViewModel(IStore store, IUserAccount userAccount, IAnalytics analytics)
        {
            this.store = store;
            this.userAccount = userAccount;
            this.analytics = analytics;
        }

        [RelayCommand]
        void PasswordChanged(string? password) 
        {
            Password = password;
        }

        [RelayCommand]
        async Task Login()
        {
            // Empty input stops before any call to the service. The message is set first, then
            // ResponseReceived(false) is raised.
            if (string.IsNullOrEmpty(Email))
            {
                ServerResponse = LocStrings.InvalidEmailTitle;
                ResponseReceived?.Invoke(false);
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                ServerResponse = LocStrings.PasswordNotEnteredText;
                ResponseReceived?.Invoke(false);
                return;
            }

            var result = await userAccount.Login(Email, Password);

            if (result.IsSuccess)
            {
                // Fetched before analytics and LoginSuccess so the state can be passed to
                // LoginSuccess handlers.
                PurchaseState state = await store.GetPurchaseStateAsync();

                var props = new Dictionary<string, object>
                {
                    { LogConstant.Property.AccountType, LogConstant.AccountType_Email },
                    { LogConstant.Property.Days, store.License.DaysUsed }
                };

                analytics.RecordEvent(LogConstant.Event.Login, props);

                // On success only LoginSuccess is raised, not ResponseReceived, and any earlier
                // message is cleared.
                ServerResponse = "";
                LoginSuccess?.Invoke(state);
           }
            else
            {
                // Only error code 1004 maps to the wrong-password text; every other error shows
                // the generic message. It is set before ResponseReceived is raised, as above.
                ServerResponse = (result.Error.Code == 1004) ? LocStrings.Incorrect_Password_Entered : LocStrings.NullResponseErrorMessage;
                ResponseReceived?.Invoke(false);
            }
        }
    }
}

/*
 * Profile page state that keeps the user's login and purchase status current and exposes the
 * commands that act on it. The constructor starts an account refresh without awaiting it and
 * raises ResponseReceived(true) when the refresh succeeds but the license shows no login. Logout
 * reports its success through the same event, and IsBusy covers each account call.
 */
using AudioEngine.Audio;
using Boom3D.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Common;
using Foundation.Core;
using System;
using System.Threading.Tasks;

namespace Boom3D
{
    public partial class ProfileViewModel : ObservableObject
    {
        [ObservableProperty] private bool isBusy;
        readonly IUserAccount userAccount;

        public IStore Store { get; private set; }
        public event Action<bool> ResponseReceived;
        public Settings Settings { get; }
        /// <summary>
        /// Built from the login base URL, with device id, access token, user id and session id as
        /// path segments and the language and trial days as query values.
        /// </summary>
        public string ProfileWebUrl => $"{Constants.BaseLoginUrl}profile/info/{PersistentSettings.User.DeviceId}/{Settings.UserInfo.AppAccessToken}/{Settings.UserInfo.UserId}/{Settings.UserInfo.SessionId}?dv=ws&lang={Settings.UI.LanguageCode}&td={Store.License.TrialDays}";

        public ProfileViewModel(Settings settings, IUserAccount userAccount, IStore store)
        {
            Settings = settings;
            this.userAccount = userAccount;
            Store = store;
            CheckUserAccountState();
        }
        private async void CheckUserAccountState()
        {
            var result = await userAccount.UpdateUserAsync();
            if (result && !Store.License.IsLoggedIn)
            {
                ResponseReceived?.Invoke(true);
            }
        }

        [RelayCommand]
        public async Task RestorePurchase()
        {
            IsBusy = true;
            // The user is refreshed before the purchase state is read.
            await userAccount.UpdateUserAsync();
            await userAccount.GetPurchaseState();
            IsBusy = false;
        }

        [RelayCommand]
        async Task Logout()
        {
            IsBusy = true;
            var result = (await userAccount.Logout()).IsSuccess;
            ResponseReceived?.Invoke(result);
            IsBusy = false;
        }

        [RelayCommand]
        async Task Buy()
        {
            await Store.Purchase();
        }
    }
}

using Boom3D.Store;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.AccountApi;

namespace Boom3D.ViewModels
{
    /// <summary>
    /// Licence-key registration (LicenseRegistrationPage): registers the key with the account
    /// through LicenseUserAccount, then reads the purchase state it gives.
    /// </summary>
    public partial class LicenseRegViewModel : ObservableObject
    {
        private readonly LicenseUserAccount _userAccount;

        [ObservableProperty]
        private string email;

        [ObservableProperty]
        private string key;

        /// <summary>
        /// The key was accepted and the account's purchase is active.
        /// </summary>
        public event Action UnlockSuccess;

        /// <summary>
        /// Any other outcome: the purchase state and the licence server's verdict.
        /// </summary>
        public event Action<PurchaseState, RegisterKeyStatus> ResponseReceived;

        public LicenseRegViewModel(LicenseUserAccount userAccount)
        {
            _userAccount = userAccount;
        }

        [RelayCommand]
        private async Task Unlock()
        {
            var status = await _userAccount.RegisterKey(Email?.Trim().ToLower(), Key?.Trim());
            var state = await _userAccount.GetPurchaseState();

            if (status == RegisterKeyStatus.Ok && state == PurchaseState.Purchased)
                UnlockSuccess?.Invoke();
            else
                ResponseReceived?.Invoke(state, status);
        }
    }
}

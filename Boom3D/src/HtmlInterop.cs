/*
 * Lets script in a hosted HTML page trigger account and purchase actions. Each public Win method
 * forwards to the user view model or the store. Logout hides the browser panel and awaits the user
 * logout. Then, if the license shows no login and Boom can be used, it toggles Boom audio.
 */
using System.Runtime.InteropServices;

namespace Boom3D
{
    /// <summary>
    /// ComVisible makes the public methods reachable through COM, which page script needs in order
    /// to call them.
    /// </summary>
    [ComVisible(true)]
    public class HtmlInterop
    {
        private static MainPageViewModel _mainPageViewModel;
        private readonly UserViewModel _userViewModel;
        private readonly IStore _store;
        private readonly LicenseInfo _licenseInfo;
        public HtmlInterop(MainPageViewModel mainPageViewModel, UserViewModel userViewModel, IStore store)
        {
            _mainPageViewModel = mainPageViewModel;
            _userViewModel = userViewModel;
            _store = store;
            // The license is read once here, so Logout checks IsLoggedIn on this captured
            // instance.
            _licenseInfo = _store.License;
        }

        public void WinLogout()
        {
            Logout();
        }

        public void WinRemoveAndLogout()
        {
            Logout();
            _userViewModel.GoToPage(AccountPage.Login);
        }

        public void WinRemoveDevice()
        {
            _userViewModel.ValidatePurchaseState();
        }
        public void WinRestorePurchase()
        {
            _userViewModel.ValidatePurchaseState();
        }
        public void WinInvalidSession()
        {
            // Handled the same way as removal: logout, then navigation to the login page.
            WinRemoveAndLogout();
        }
        public void WinBuy()
        {
            _store.Purchase();
        }
        public async void Logout()
        {
            _mainPageViewModel.IsBrowserPanelVisible = false;
            await _userViewModel.Logout();
            // Evaluated only after the awaited logout has finished.
            if (!_licenseInfo.IsLoggedIn && _mainPageViewModel.CanUseBoom())
            {
                _mainPageViewModel.ToggleBoomAudio();
            }
        }
    }

}

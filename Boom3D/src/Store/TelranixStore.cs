/*
 * A web store in which the trial is unlocked by an email-and-key registration that the user
 * account checks with the server. The constructor hooks a timer that refreshes the user and a
 * loopback redirect that revalidates the trial. It then starts listening for loopback codes. Init
 * runs the base initialization and then ValidateTrial. AquireTrial keeps its callback in a field,
 * so a later redirect-driven validation reports the new response through the same callback.
 */
using Boom3D.Models;
using Foundation.Core;
using System;
using System.Threading.Tasks;

namespace Boom3D.Store
{
    public class TelranixStore : WebStore
    {
        private readonly IUserAccount _userAccount;
        private readonly TimerManager _timerManager;
        private readonly LoopbackController _loopbackController;
        private int defaultTrialDays;
        /// <summary>
        /// Holds the callback from the last AquireTrial call and stays null until one is made.
        /// </summary>
        Action<TrialResponse> AquireTrialAction;

        protected override int DefaultTrialDays
        {
            get
            {
                return defaultTrialDays;
            }
            set
            {
                // An unchanged value returns early, so no redundant change notification is raised.
                if (defaultTrialDays == value)
                {
                    return;
                }

                defaultTrialDays = value;
                RaisePropertyChanged(nameof(DefaultTrialDays));
            }
        }

        public TelranixStore(IUserAccount userAccount, TimerManager timerManager, LoopbackController loopbackController) : base(userAccount, loopbackController)
        {
            _userAccount = userAccount;
            _timerManager = timerManager;
            _loopbackController = loopbackController;
            _timerManager.TimerElapsed += TimerManager_TimerElapsed;
            loopbackController.WebLoginRedirect += loopbackController_WebLoginRedirect;
            // Started without awaiting, because a constructor cannot await.
            loopbackController.ReceiveCodeAsync();
        }

        /// <summary>
        /// The redirect payload is not read; the redirect only triggers a fresh trial check.
        /// </summary>
        private async void loopbackController_WebLoginRedirect(ResponseUrlModel User)
        {
             await ValidateTrial();
        }

        private async void TimerManager_TimerElapsed()
        {
            await _userAccount.UpdateUserAsync();
        }

        public override async Task<StoreInitState> Init()
        {
            var state = await base.Init();
            await ValidateTrial();
            return state;
        }

        /// <summary>
        /// With an active license it refreshes the trial status. EmailVerified logs in and takes
        /// the server expiry; a Null reply on an expired, unjoined, unpurchased license logs out.
        /// Without an active license but with a stored email and key, the status goes through
        /// EmailVerified, which can acquire the license, and is then passed to the saved callback.
        /// </summary>
        private async Task ValidateTrial()
        {
            if (License.IsActive)
            {
                var result = await _userAccount.GetTrialStatus<AquireTrialResult>(Settings.Default.UserInfo.EmailId, Settings.Default.UserInfo.RegistrationKey);
                if (result.Response == TrialResponse.EmailVerified)
                {
                    License.IsLoggedIn = true;
                    // ExpiryDate is in Unix seconds. DateTimeOffset's DateTime holds the UTC clock
                    // value with an unspecified kind.
                    License.ExpiryDate = DateTimeOffset.FromUnixTimeSeconds(result.ExpiryDate).DateTime;
                }
                else if (result.Response == TrialResponse.Null && License.IsActive && License.IsExpired && !License.HasJoined && !License.IsPurchased)
                {
                    License.IsLoggedIn = false;
                }
            }
            else if (!string.IsNullOrEmpty(Settings.Default.UserInfo.EmailId) &&
                !string.IsNullOrEmpty(Settings.Default.UserInfo.RegistrationKey))
            {
                var result = await _userAccount.GetTrialStatus<AquireTrialResult>(Settings.Default.UserInfo.EmailId, Settings.Default.UserInfo.RegistrationKey);
                EmailVerified(result);
                AquireTrialAction?.Invoke(result.Response);
            }
        }

        /// <summary>
        /// A no-op, so calls through this virtual method acquire nothing. EmailVerified reaches the
        /// base implementation directly once the email is verified.
        /// </summary>
        protected override void AquireLicense()
        {
        }

        public async override Task<TrialResponse> AquireTrial(string email, string key, Action<TrialResponse> AquireTrialCallback = null)
        {
            AquireTrialAction = AquireTrialCallback;
            var result = await _userAccount.AquireTrial<AquireTrialResult>(email, key);
            EmailVerified(result);
            AquireTrialAction?.Invoke(result.Response);
            return result.Response;
        }

        private void EmailVerified(AquireTrialResult result)
        {
            if (result.Response == TrialResponse.EmailVerified)
            {
                // The license is acquired only when the server has verified the email.
                base.AquireLicense();
                License.IsLoggedIn = true;
                License.ExpiryDate = DateTimeOffset.FromUnixTimeSeconds(result.ExpiryDate).DateTime;
            }
        }
    }
}

/*
 * A user account that saves the email and key to settings before each trial call, forwards the
 * call to TelranixServices with the loopback redirect URI, and normalizes the reply into a
 * TrialResponse. During normalization it updates the shared License: expiring it, or resetting it
 * and clearing the saved credentials, depending on the server's answer. The result is converted to
 * the caller's type T.
 */
using Boom3D.Models;
using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Threading.Tasks;

namespace Boom3D.Store
{
    public class TelranixUserAccount : UserAccount
    {
        private readonly TelranixServices _telranixServices;
        private readonly LoopbackController _loopbackController;

        public TelranixUserAccount(UserService clientServices, TelranixServices telranixServices, LoopbackController loopbackController) : base(clientServices, loopbackController)
        {
            _telranixServices = telranixServices;
            _loopbackController = loopbackController;
        }

        public async override Task<T> AquireTrial<T>(string email = "", string key = "")
        {
            UpdateInfo(email, key);
            var result = await _telranixServices.AquireTrial(email, key, _loopbackController.RedirectUri);
            result = GetTrialState(result);
            // When T is AquireTrialResult, the object comes back unchanged. Any other T goes
            // through IConvertible and throws when the conversion is not supported.
            return (T)Convert.ChangeType(result, typeof(T));
        }

        public async override Task<T> GetTrialStatus<T>(string email = "", string key = "")
        {
            UpdateInfo(email, key);
            var result = await _telranixServices.GetTrialStatus(email, key);
            result = GetTrialState(result);
            return (T)Convert.ChangeType(result, typeof(T));
        }

        /// <summary>
        /// A null reply becomes Null. IsExpired is checked first and overrides any response with
        /// Expired. Success is refined by the email status into EmailVerified or EmailUnverified.
        /// NoDeviceRegistered and Overdraft wipe the license and the saved email and key.
        /// </summary>
        private AquireTrialResult GetTrialState(AquireTrialResult result)
        {
            if (result == null)
            {
                result = new AquireTrialResult { Response = TrialResponse.Null };
            }

            if (result.IsExpired)
            {
                result.Response = TrialResponse.Expired;
                SetAppStateToExpired();
            }
            else if (result.Response == TrialResponse.Success)
            {
                if (result.EmailStatus == AcquireTrialEmailStatus.Verified)
                {
                    result.Response = TrialResponse.EmailVerified;
                }
                else if (result.EmailStatus == AcquireTrialEmailStatus.UnVerified)
                {
                    // The listener is restarted without awaiting, so the later verification
                    // redirect can be caught.
                    _ = _loopbackController.ReceiveCodeAsync();
                    result.Response = TrialResponse.EmailUnverified;
                }
            }
            else if (result.Response == TrialResponse.NoDeviceRegistered || result.Response == TrialResponse.Overdraft)
            {
                License.Reset();
                SetAppStateToExpired();
                UpdateInfo("", "");
            }

            return result;
        }

        private void SetAppStateToExpired()
        {
            License.IsLoggedIn = false;
            // Setting expiry equal to the acquisition time marks the license as already expired.
            License.ExpiryDate = License.AquisitionDateTime;
        }

        private static void UpdateInfo(string email, string key)
        {
            Settings.Default.UserInfo.EmailId = email;
            Settings.Default.UserInfo.RegistrationKey = key;
            Settings.Default.Save();
        }

        /// <summary>
        /// The email and key are read before the base refresh starts and written back right after,
        /// so the stored credentials match what they were on entry.
        /// </summary>
        public override Task<bool> UpdateUserAsync()
        {
            var email = Settings.Default.UserInfo.EmailId;
            var key = Settings.Default.UserInfo.RegistrationKey;
            var res = base.UpdateUserAsync();
            UpdateInfo(email, key);
            return res;
        }
    }
}

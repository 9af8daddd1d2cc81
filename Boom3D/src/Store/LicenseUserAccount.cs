/*
 * Links a license key to the web account: a key the user service accepts with an Ok status is
 * saved in the user settings and the account data is refreshed. Logging out unregisters the key,
 * then clears the license join date and resets the user.
 */
using Boom3D.Store.Models;
using Foundation.AccountApi;
using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Threading.Tasks;

namespace Boom3D.Store
{
    public class LicenseUserAccount : UserAccount
    {
        private readonly UserService _clientServices;

        public LicenseUserAccount(UserService clientServices) : base(clientServices)
        {
            _clientServices = clientServices;
        }


        #region User methods

        public override async Task<RegisterKeyStatus> RegisterKey(string email, string key)
        {
            var result = await _clientServices.RegisterKeyAsync(email, key);
            // Only an Ok status stores the key; every other status is returned to the caller
            // unchanged.
            if (result.IsSuccess && result.Value.StatusCode == RegisterKeyStatus.Ok)
            {
                Foundation.Core.Settings.Default.UserInfo.RegistrationKey = key;
                await UpdateAndStoreUserData();
            }
            return result.Value.StatusCode;
        }

        public override async Task<Foundation.Common.Result> Logout()
        {
            var result = await _clientServices.UnregisterKeyAsync();

            if (result.IsSuccess)
            {
                License.JoinedDate = default;
                ResetUserToDefault();
            }

            return result;
        }

        #endregion
    }
}

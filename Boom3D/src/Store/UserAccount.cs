/*
 * Handles an account on the web user service: email login, sign-up, Facebook and Google login,
 * logout and account queries, all through UserService. Successful logins all go through
 * UpdateAndStoreUserData. It saves the ids, marks License as logged in, refreshes the profile and
 * then the purchase state. The loopback controller sends browser logins back through the same
 * path.
 */
using Boom3D.Helpers;
using Boom3D.Store.Models;
using Boom3D.Views;
using Facebook;
using Foundation;
using Foundation.AccountApi;
using Foundation.Common;
using Foundation.Core;
using Foundation.Core.Services;
using Google.Apis.Auth.OAuth2;
using System;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static System.Windows.Forms.AxHost;

namespace Boom3D.Store
{
    public class UserAccount : BaseUserAccount
    {
        #region Field
        private readonly UserService _clientServices;
        private readonly LoopbackController _loopbackController;

        #endregion

        #region Ctor
        public UserAccount(UserService clientServices) => _clientServices = clientServices;

        public UserAccount(UserService clientServices, LoopbackController loopbackController) : this(clientServices)
        {
            _loopbackController = loopbackController;
            // Browser redirects that lack a user id or a session are ignored. If the first refresh
            // shows no purchase, the data is refreshed once more after a spin wait.
            _loopbackController.WebLoginRedirect += async user =>
            {
                if (string.IsNullOrEmpty(user.UserId) || string.IsNullOrEmpty(user.Session))
                    return;
                await UpdateAndStoreUserData(user.UserId, user.Session);
                if (License.IsPurchased == false)
                {
                    Thread.SpinWait(5000);
                    await UpdateAndStoreUserData(user.UserId, user.Session);
                }

            };
        }

        #endregion

        #region Methods
        public override async Task<bool> UpdateUserAsync()
        {
            // A user who is not logged in counts as a success after the reset to defaults.
            if (!License.IsLoggedIn) { 
                ResetUserToDefault(); 
                return true;
            }
            
            var result = await _clientServices.GetUserProfileAsync();
            if (result.IsSuccess && result.Value != null)
            {
                User = result.Value;
                Settings.Default.UserInfo.EmailId = User.EmailId;                         
                return true;
            }
            else if (result.Error.Code == 1003 ||result.Error.Code == 1005 || result.Error.Code == 1001)
            {
                if (License.IsLoggedIn)
                {
                    ResetUserToDefault();
                }
                return true;
            }

            return false;
        }

        protected async Task UpdateAndStoreUserData(string userId = "", string session = "")
        {
            // The ids are overwritten only when both are non-empty; calls without arguments keep
            // the stored ones.
            if (string.IsNullOrEmpty(userId) == false && string.IsNullOrEmpty(session) == false)
            { 
                Foundation.Core.Settings.Default.UserInfo.UserId = userId;
                Foundation.Core.Settings.Default.UserInfo.SessionId = session;
            }

            TryExtendTrial(); 
            // Must be set before the profile request, because UpdateUserAsync resets the user when
            // IsLoggedIn is false.
            License.IsLoggedIn = true;

            if (!await UpdateUserAsync()) { return; }

            GetPurchaseState();
            OnPropertyChanged("");
        }

        public override event Action LoginSuccess;

        public override async Task<Result> Login(string email, string password)
        {
            var result = await _clientServices.LoginAsync(email.Trim().ToLower(), password);

            if (result.IsSuccess && result.Value != null)
            {
                // LoginSuccess is raised for any successful call, but user data is refreshed only
                // when validation succeeded.
                if(result.Value.StatusCode == LoginStatusCode.ValidationSucceed)
                {
                    await UpdateAndStoreUserData();
                }               

                LoginSuccess?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// Needs the two-argument constructor, because the loopback controller supplies the
        /// redirect URI.
        /// </summary>
        public override async Task<Result> SignUp(string email, string password, string name) 
            => await _clientServices.SignUpAsync(email.Trim().ToLower(), password, name, _loopbackController.RedirectUri);

        #region Facebook Login

        public override async Task<Result> FacebookLogin()
        {
            string Permissions = @"public_profile,email";
            Facebook.FacebookAuth.LoginWindow = new FacebookChromeWindow();
            // The profile is sent to the service only when the login dialog returns true.
            if (Facebook.FacebookAuth.ShowDialog("YOUR_FACEBOOK_APP_ID", Permissions) == true)
            {
                var fbUser = await Facebook.FacebookAuth.GetUserAsync("email,id ,name ,first_name ,last_name ,gender ,birthday ,location ,picture");
                var result = await _clientServices.SocialAuthAsync(fbUser);

                if (result.IsSuccess && result.Value != null)
                {                    
                    await UpdateAndStoreUserData();
                    Settings.Default.UserInfo.FbAccessToken = fbUser.AccessToken;
                    return result;
                }
            }
            return Result.Failure(0);          
        }
        
        #endregion

        #region GoogleLogin
        
        public override async Task<Result> GoogleLogin(UserCredential userCredential)
        {
            // A null credential fails without calling the service.
            if (userCredential != null)
            {
                var user = await GoogleServices.GerUserInfo(userCredential);
                var result = await _clientServices.SocialAuthAsync(user);

                if (result.IsSuccess && result.Value != null)
                {                    
                    await UpdateAndStoreUserData();
                    return result;
                }
            }

            return Result.Failure(0);       
        }
        

        #endregion

        public override async Task<Result> Logout()
        {
            var result = await _clientServices.LogoutAsync();            
            if (result.IsSuccess)
            {                
                // Local state is reset only when the service logout succeeds.
                ResetUserToDefault();
            }
            return result;
        }

        /// <summary>
        /// The email is trimmed and lower-cased here, as in login, sign-up and password reset,
        /// while ResendVerificationEmail passes the address unchanged.
        /// </summary>
        public override async Task<EmailStatus> CheckAccount(string email) 
            => (await _clientServices.GetEmailInfoAsync(email.Trim().ToLower())).Value;
        public override async Task<Result> ResendVerificationEmail(string email) => await _clientServices.ResendEmailAsync(email);
        public override async Task<Result> ForgotPassword(string email) => await _clientServices.ResetPasswordAsync(email.Trim().ToLower());
        #endregion
    }
}

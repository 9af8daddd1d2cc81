/*
 * Wraps the account web API. Each method builds a key/value request, posts it with the injected
 * web client to a URL from Constants, and returns the deserialized reply. Requests generally carry
 * the device ID from LibraryHelper, an app access token from the base class and Constants.Source
 * under "dv". Some methods pass true to GetAppAccessToken. Session and user IDs come from the
 * shared settings, so calls that depend on them need an earlier login to have stored those values.
 */
using Boom3D.Helpers;
using Boom3D.Models;
using Facebook;
using Foundation.Core.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D.Store
{
    public class WebStoreServices : ClientServices
    {
        private readonly IWebClient _webClient;
        private readonly Foundation.Core.Settings _Settings;
        public WebStoreServices(IWebClient webClient, Foundation.Core.Settings Settings) : base(webClient)
        {
            _webClient = webClient;
            _Settings = Settings;
        }

        /// <summary>
        /// The user is identified by the saved session and user ID, not by email.
        /// </summary>
        internal async Task<IUser> GetUserProfile()
        {
            var requestData = new Dictionary<string, object>
            {
                { "appaccesstoken", await GetAppAccessToken() },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "session", Foundation.Core.Settings.Default.UserInfo.SessionId },
                { "userid", Foundation.Core.Settings.Default.UserInfo.UserId },
                { "dv", Constants.Source}
            };

            var result = await _webClient.PostAsync<User>(requestData, Constants.ProfileUrl);
            return result;
        }

        /// <summary>
        /// The "registration" flag is 1 here and 0 in Unregister, which otherwise targets a
        /// different URL. The name field is always sent empty and the reseller comes from the
        /// injected settings.
        /// </summary>
        internal async Task<IUserRequestResult> UnlockWithKey(string email, string key)
        {
            var requestData = new Dictionary<string, object>
            {
                { "appaccesstoken", await GetAppAccessToken(true) },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "email", email },
                { "key", key},
                { "name", "" },
                { "reseller", _Settings.Vendor},
                { "registration", 1 },
                { "dv", Constants.Source }
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.KeyRegisterUrl);

            return result;
        }

        /// <summary>
        /// Unlike GetUserProfile, the user ID and session are given by the caller rather than read
        /// from settings.
        /// </summary>
        internal async Task<IUserRequestResult> Unregister(string email, string key, string userid, string session)
        {
            var requestData = new Dictionary<string,object>
            {
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "email", email },
                { "key", key },
                { "dv", Constants.Source},
                { "reseller", _Settings.Vendor },
                { "registration", 0 },
                { "userid", userid },
                { "session", session}
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.KeyUnregisterUrl);
            return result;
        }

        /// <summary>
        /// The saved app access token is sent as is, with no GetAppAccessToken call before logging
        /// out.
        /// </summary>
        internal async Task<IUserRequestResult> Logout()
        {
            var requestData = new Dictionary<string, object>
            {
                { "appaccesstoken", Foundation.Core.Settings.Default.UserInfo.AppAccessToken },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "session", Foundation.Core.Settings.Default.UserInfo.SessionId },
                { "userid", Foundation.Core.Settings.Default.UserInfo.UserId }
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.LogoutUrl);

            return result;
        }

        /// <summary>
        /// The email is lowercased, so a null email throws. The password is sent again as
        /// confirmPassword, and redirectUrl travels as "ru".
        /// </summary>
        internal async Task<IUserRequestResult> Register(string email, string password, string name, string redirectUrl)
        {
            var requestData = new Dictionary<string, object>
            {
                { "name", name },
                { "email", email.ToLower()},
                { "password", password },
                { "confirmPassword", password },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken(true) },
                { "source", "custom" },
                { "screen", "register" },
                { "device_name", Environment.MachineName },
                { "dv", Constants.Source },
                { "ru", redirectUrl }
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.RegisterUrl);
            return result;
        }

        /// <summary>
        /// The email is lowercased before sending, so a null email throws here.
        /// </summary>
        internal async Task<User> ResendEmail(string email)
        {
            var requestData = new Dictionary<string, object>
            {
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                {"dv",  Constants.Source },
                {"st", "ot" },
                {"e", email.ToLower() },
                {"requestfrom", "app" }
            };

            var result = await _webClient.PostAsync<User>(requestData, Constants.ResendEmailApi);
            return result;
        }

        /// <summary>
        /// The saved app access token is blanked before GetAppAccessToken runs for this request. A
        /// null social email is sent as empty at the top level, but user_info falls back to the
        /// user's ID.
        /// </summary>
        internal async Task<IUserRequestResult> PostSocialLogin(ISocialUser User, string source)
        {
            Foundation.Core.Settings.Default.UserInfo.AppAccessToken = "";
            var requestData = new Dictionary<string, object>
            {
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "emailid", User.Email != null ? User.Email.ToLower() : "" },
                { "source", source },
                { "screen", "loginscreen" },
                { "username", User.Name },
                { "dv",  Constants.Source },
                { "refresh_token", "" },
                { "access_token", User.AccessToken },
                { "id_token", source },
                { "device_name", Environment.MachineName },
                { "user_info", new Dictionary<string, string>(){
                    { "emailID", User.Email != null ? User.Email.ToLower() : User.Id},
                    { "name", User.Name},
                    { "firstName", User.FirstName},
                    { "lastName", User.LastName},
                    { "imageURL", User.ImageUrl},
                    { "userID", User.Id}
                } }
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.SocialLoginUrl);
            return result;
        }
        /// <summary>
        /// Email login lowercases the address and passes true to GetAppAccessToken.
        /// </summary>
        internal async Task<IUserRequestResult> Login(string email, string password)
        {
            var requestData = new Dictionary<string, object>
            {
                {"email", email.ToLower() },
                {"password", password },
                {"deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken(true) },
                { "dv", Constants.Source},
                { "device_name", Environment.MachineName}
            };

            var result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.EmailLoginUrl);
            return result;
        }

        /// <summary>
        /// Unlike most methods here, the email is sent exactly as given, without lowercasing.
        /// </summary>
        public async Task<AccountInfoModel> CheckBoomAccount(string Email)
        {
            var requestData = new Dictionary<string, object>
            {
                {"deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                {"email",Email},
                {"dv",  Constants.Source }
            };

            var result = await _webClient.PostAsync<AccountInfoModel>(requestData, Constants.CheckAccountUrl);
            return result;
        }

        internal async Task<string> ForgotPassword(string email)
        {
            var requestData = new Dictionary<string, object>
            {
                { "email", email.ToLower() },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "dv",  Constants.Source }
            };

            IUserRequestResult result = await _webClient.PostAsync<UserRequestResult>(requestData, Constants.ForgotPasswordApi);
            // The server's Reason text is returned, or an empty string when there is no reply.
            return result != null ? result.Reason : "";
        }
    }

}

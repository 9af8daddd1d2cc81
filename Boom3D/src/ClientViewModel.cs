/*
 * Wraps the account web API: each static method builds a dictionary of form fields, adds the
 * device ID and usually the app access token, and posts it through the shared BaseRequest instance
 * to one endpoint. The app access token is cached in UserInfo.Default.AppAccessToken, and every
 * call that needs it goes through GetAppAccessToken, which fetches a new one only when the cache
 * is empty. Register and PostSocialLogin clear that cache first, so each of them always starts
 * with a freshly issued token. The other calls reuse whatever token is cached. Session and user
 * IDs are read from UserInfo.Default but never written here.
 */
using Boom3D.Core;
using Boom3D.Core.Properties;
using Boom3D.Models;
using Boom3D.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D
{
    public class ClientViewModel : BaseRequest
    {
        /// <summary>
        /// Single instance used by every static method, because PostJsonAsync is an instance member
        /// inherited from BaseRequest.
        /// </summary>
        private static ClientViewModel Client = new ClientViewModel();

        /// <summary>
        /// Returns the cached token when it is non-empty; otherwise it requests one and stores the
        /// result. If the request yields null, null is cached, and IsNullOrEmpty makes the next
        /// call request again.
        /// </summary>
        public static async Task<string> GetAppAccessToken()
        {
            if(!string.IsNullOrEmpty(UserInfo.Default.AppAccessToken))
                return UserInfo.Default.AppAccessToken;

            return UserInfo.Default.AppAccessToken = await Client.GetTokenAsync();
        }

        /// <summary>
        /// Exchanges the app's secret key, platform, app ID and device identity for an access
        /// token; it returns null when the response does not deserialize into a Token.
        /// </summary>
        private async Task<string> GetTokenAsync()
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "secretkey", Constants.SecretKey },
                { "apptype", Constants.Platform },
                { "appid", Constants.AppId },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "device_name", Environment.MachineName }
            };

            var tokenModel = await this.PostJsonAsync<Token>(value, Constants.AuthenticationUrl);
            return tokenModel?.AccessToken;
        }

        /// <summary>
        /// The token is awaited while the dictionary is being built, so a missing token costs one
        /// extra round trip before the profile request is sent.
        /// </summary>
        internal static async Task<ClientModel> GetUserProfile()
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "appaccesstoken", await GetAppAccessToken() },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "session", UserInfo.Default.SessionId },
                { "userid", UserInfo.Default.UserId },
                { "dv", Constants.Source }
            };

            return await Client.PostJsonAsync<ClientModel>(value, Constants.ProfileUrl);
        }

        /// <summary>
        /// Sends the cached token as it stands, without calling GetAppAccessToken, so an empty
        /// cache sends an empty or null value.
        /// </summary>
        internal static async Task<ClientModel> Logout()
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "appaccesstoken", UserInfo.Default.AppAccessToken },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "session", UserInfo.Default.SessionId },
                { "userid", UserInfo.Default.UserId }
            };
            return await Client.PostJsonAsync<ClientModel>(value, Constants.LogoutUrl);
        }

        internal static async Task<ClientModel> Register(string email, string password, string name)
        {
            // Clearing the cache here makes GetAppAccessToken below always fetch a new token for
            // registration.
            UserInfo.Default.AppAccessToken = "";

            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "name", name },
                { "email", email.ToLower() },
                { "password", password },
                { "confirmPassword", password },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "source", "custom" },
                { "screen", "register"},
                { "device_name", Environment.MachineName},
                { "dv", Constants.Source }
            };

            return await Client.PostJsonAsync<ClientModel>(value, Constants.RegisterUrl);
        }

        /// <summary>
        /// Asks the server to resend an email to the lower-cased address. The short keys st, e and
        /// dv are sent exactly as the endpoint expects them.
        /// </summary>
        internal static async Task<ClientModel> ResendEmail(string email)
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "dv", Constants.Source },
                { "st", "ot" },
                { "e", email.ToLower() },
                { "requestfrom", "app" }
            };

            return await Client.PostJsonAsync<ClientModel>(value, Constants.ResendEmailApi);
        }

        internal static async Task<ClientModel> PostSocialLogin(SocialUser User, string source)
        {
            // As in Register, the cached token is cleared so that this login always runs with a
            // fresh one.
            UserInfo.Default.AppAccessToken = "";

            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "emailid", User.Email?.ToLower() ?? "" },
                { "source", source },
                { "screen","loginscreen" },
                { "username", User.Name },
                { "dv", Constants.Source},
                { "refresh_token", "" },
                { "access_token", User.AccessToken },
                { "id_token", source },
                { "device_name", Environment.MachineName},
                {
                    "user_info", new Dictionary<string, string>
                    {
                        { "emailID", User.Email != null ? User.Email.ToLower() : User.Id },
                        { "name", User.Name },
                        { "firstName", User.FirstName },
                        { "lastName", User.LastName },
                        { "imageURL", User.ImageUrl },
                        { "userID", User.Id }
                    }
                }
            };

            return await Client.PostJsonAsync<ClientModel>(value, Constants.SocialLoginUrl);
        }

        internal static async Task<ClientModel> Login(string email, string password)
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "email", email.ToLower() },
                { "password", password },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "dv", Constants.Source  },
                { "device_name", Environment.MachineName }
            };

            return await Client.PostJsonAsync<ClientModel>(value, Constants.EmailLoginUrl);
        }

        /// <summary>
        /// Returns the server's Reason text, or an empty string when the response is null, so
        /// callers never get null back from this method.
        /// </summary>
        internal static async Task<string> ForgotPassword(string email)
        {
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { "email", email.ToLower() },
                { "deviceid", LibraryHelper.GetDeviceID() },
                { "appaccesstoken", await GetAppAccessToken() },
                { "dv", Constants.Source }
            };

            var result = await Client.PostJsonAsync<ClientModel>(value, Constants.ForgotPasswordApi);

            return result != null ? result.Reason : "";
        }
    }
}

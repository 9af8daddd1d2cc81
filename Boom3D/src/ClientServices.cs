/*
 * Fetches an app access token from the authentication endpoint and caches it in user settings.
 * GetAppAccessToken returns the cached token unless it is empty or getNew is true. Otherwise
 * GetTokenAsync posts app and device identifiers through the injected web client, and the result
 * is saved before it is returned.
 */
using Boom3D.Helpers;
using Foundation.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D
{
    public class ClientServices
    {
        private readonly IWebClient _webRequest;
        public ClientServices(IWebClient webRequest)
        {
            _webRequest = webRequest;
        }
        public async Task<string> GetAppAccessToken(bool getNew = false)
        {
            string appAccessToken;
            // The cache is reused only when a token is stored and getNew is false.
            if (!string.IsNullOrEmpty(Settings.Default.UserInfo.AppAccessToken) && !getNew)
            {
                appAccessToken = Settings.Default.UserInfo.AppAccessToken;
            }
            else
            {
                // The chained assignment saves the fetched value and returns that same value, null
                // included.
                appAccessToken = Settings.Default.UserInfo.AppAccessToken = await GetTokenAsync();
            }
            return appAccessToken;
        }
        private async Task<string> GetTokenAsync()
        {
            var postData = new Dictionary<string, object>
            {
                {"secretkey",Constants.SecretKey},
                {"apptype",Constants.Platform },
                {"appid",Constants.AppId},
                {"deviceid",  LibraryHelper.GetDeviceID()},
                {"device_name", Environment.MachineName}
            };
            var tokenResponse = await _webRequest.PostAsync<Token>(postData, Constants.AuthenticationUrl);
            // Yields null rather than throwing when the post returns no object.
            return tokenResponse?.AccessToken;
        }
    }
    public class Token
    {
        /// <summary>
        /// Maps the JSON key appaccesstoken onto AccessToken when a response is deserialized into
        /// Token.
        /// </summary>
        [JsonProperty("appaccesstoken")]
        public string AccessToken { get; set; }
    }
}

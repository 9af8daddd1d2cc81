/*
 * Fetches the current user's profile from the Facebook Graph "Me" endpoint with the requested
 * fields. It returns the profile as an ISocialUser with the access token and a 260-pixel-high
 * picture URL added.
 */
using Facebook;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Facebook
{
    class UserDetails
    {
        private static readonly FacebookClient _facebookClient = new FacebookClient();
        
        internal static async Task<ISocialUser> GetUserAsync(string fields)
        {
            // The client is static and shared, so each call overwrites its token before sending
            // the request.
            _facebookClient.AccessToken = FacebookAuth.AccessToken;

            var parameters = new Dictionary<string, object>
            {
                { "fields", fields }
            };

            // ConfigureAwait(false) lets the rest of the method run off the caller's context, so
            // code that updates UI with the result must switch back.
            var result = await _facebookClient.GetTaskAsync("Me", parameters).ConfigureAwait(false);
            var fbUser = JsonConvert.DeserializeObject<FacebookUserInfo>(result.ToString());
            fbUser.AccessToken = FacebookAuth.AccessToken;
            fbUser.ImageUrl = $"https://graph.facebook.com/{fbUser.Id}/picture?height=260";

            return fbUser;
        }

      
    }
}

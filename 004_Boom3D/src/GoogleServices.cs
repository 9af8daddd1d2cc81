using Foundation.AccountApi;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Plus.v1;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Boom3D
{
    /// <summary>
    /// Signs in through the installed-app OAuth flow and reads the signed-in account's profile.
    /// </summary>
    partial class GoogleServices
    {
        /// <summary>
        /// Returns null if the profile request fails. The email is the first one listed, and
        /// missing name parts become null.
        /// </summary>
        public static async Task<SocialUser> GerUserInfo(UserCredential credential)
        {
            SocialUser socialUser = null;
            var service = new PlusService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential
            });
            try
            {
                var result = await service.People.Get("me").ExecuteAsync();
                // Stripping "sz=50" drops the size value from the image URL. For example,
                // "…photo.jpg?sz=50" becomes "…photo.jpg?".
                socialUser = new SocialUser()
                {
                    UserID = result.Id,
                    Name = result.DisplayName,
                    EmailID = result.Emails?.FirstOrDefault()?.Value,
                    AccessToken = credential.Token.AccessToken,
                    FirstName = result.Name?.GivenName,
                    LastName = result.Name?.FamilyName,
                    ImageURL = result.Image?.Url?.Replace("sz=50", ""),
                    SocialMediaType = SocialMediaType.GOOGLE
                };
            }
            catch (Exception) { }
            return socialUser;
        }
    }
}

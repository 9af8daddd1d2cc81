/*
 * Signs in through the Facebook SDK and fetches the signed-in user's profile as a SocialUser,
 * ready to be passed on to the social-login call. GetFbLoginUrl builds the popup URL that yields
 * an access token, and GetMyFbProfile takes that token, stores it in both the shared
 * FacebookClient and the user settings, and then queries the Graph "Me" endpoint.
 */
using Boom3D.Core;
using Boom3D.Core.Properties;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D
{
    class FacebookViewModel : BaseRequest
    {
        static readonly FacebookViewModel FbClient = new FacebookViewModel();
        static Facebook.FacebookClient fb = new Facebook.FacebookClient();

        internal static async Task<SocialUser> GetMyFbProfile(string accesstoken)
        {
            // The token is set on the shared client before the Graph call, so every later request
            // made through fb also uses it.
            fb.AccessToken = UserInfo.Default.FbAccessToken = accesstoken;
            Dictionary<string, object> Params = new Dictionary<string, object>() { { "fields", "email,id,name,first_name,last_name,gender,birthday,location,picture" } };
            var data = await fb.GetTaskAsync("Me", Params);
            var values = Newtonsoft.Json.JsonConvert.DeserializeObject<SocialUser>(data.ToString());
            values.AccessToken = UserInfo.Default.FbAccessToken;
            // The profile picture URL is built from the returned user ID and asks for an image 260
            // pixels high.
            values.ImageUrl = "https://graph.facebook.com/" + values.Id + "/picture?height=260";
            return values;
        }

        internal static string GetFbLoginUrl()
        {
            string extendedPermissions = "public_profile,email";

            Dictionary<string, object> Params = new Dictionary<string, object>()
            {
                { "client_id", Constants.FacebookAppId },
                { "redirect_uri", Constants.FacebookCallbackUri },
                { "response_type", "token" },
                { "display", "popup" },
                { "scope", extendedPermissions }
            };
            return fb.GetLoginUrl(Params).ToString();
        }
    }
}

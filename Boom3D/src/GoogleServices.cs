/*
 * Signs a user in to Google through the installed-app OAuth flow and turns the resulting
 * credential into a SocialUser profile. AuthorizeAsync has to run first, and the credential it
 * returns is what GerUserInfo uses to call the Plus People API for the signed-in account. Both
 * methods catch every exception and return null instead, so callers must check for null before
 * using either result.
 */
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
    class GoogleServices
    {
        /// <summary>
        /// Scopes requested at authorization, covering the basic profile, the email address and
        /// Plus sign-in; GerUserInfo reads fields that depend on these grants.
        /// </summary>
        static readonly string[]
        Scopes = new string[]
        {
        PlusService.Scope.UserinfoProfile,
        PlusService.Scope.UserinfoEmail,
        PlusService.Scope.PlusMe,
        PlusService.Scope.PlusLogin,
        };
        internal static async Task<UserCredential> AuthorizeAsync()
        {
            UserCredential credential;
            try
            {
                var stream = new MemoryStream(Encoding.ASCII.GetBytes("{\"installed\":{\"client_id\":\"YOUR_CLIENT_ID.apps.googleusercontent.com\",\"project_id\":\"YOUR_PROJECT_ID\",\"auth_uri\":\"https://accounts.google.com/o/oauth2/auth\",\"token_uri\":\"https://www.googleapis.com/oauth2/v3/token\",\"auth_provider_x509_cert_url\":\"https://www.googleapis.com/oauth2/v1/certs\",\"client_secret\":\"YOUR_CLIENT_SECRET\",\"redirect_uris\":[\"urn:ietf:wg:oauth:2.0:oob\",\"http://localhost\"]}}"));
                string credPath = System.IO.Path.Combine(App.LocalAppDataFolder, "token");
                // The client secrets come from an in-memory JSON stream rather than a file. The
                // token is stored under the key "user" in a FileDataStore at credPath, and the
                // true argument makes that a full path rather than one relative to the user's app
                // data.
                credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.Load(stream).Secrets, Scopes, "user", System.Threading.CancellationToken.None, new FileDataStore(credPath, true));
                try
                {
                    // Removes the stored token once the credential is in memory, so nothing stays
                    // on disk and a later call goes through consent again. Any failure here is
                    // ignored, so the credential is still returned.
                    if (Directory.Exists(credPath))
                    {
                        File.Delete(Directory.GetFiles(credPath).FirstOrDefault());
                        Directory.Delete(credPath);
                    }
                }
                catch (Exception) { }
                return credential;
            }
            catch (Exception) { }
            // Reached only when loading the secrets or authorization throws.
            return null;
        }
        public static async Task<SocialUser> GerUserInfo(UserCredential credential)
        {
            SocialUser socialUser = null;
            // The credential acts as the HTTP initializer, so each request carries its access
            // token.
            var service = new PlusService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential
            });
            try
            {
                var result = await service.People.Get("me").ExecuteAsync();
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

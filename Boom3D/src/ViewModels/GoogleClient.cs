/*
 * Signs a user in with Google OAuth and returns a SocialUser built from their profile, or null.
 * Client secrets come from an inline JSON document. The token is cached under the local app data
 * folder only for the length of the call. After authorization, the "me" profile is fetched through
 * PlusService. The token folder is then removed, so the next call asks the user to authorize
 * again. Every failure is caught, and any failure leaves the result null.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Plus.v1;
using Google.Apis.Plus.v1.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Boom3D.ViewModels
{
    class GoogleClient
    {
        static readonly string[] Scopes = { PlusService.Scope.UserinfoProfile, PlusService.Scope.UserinfoEmail, PlusService.Scope.PlusMe, PlusService.Scope.PlusLogin };

        internal static async Task<SocialUser> Login()
        {
            SocialUser socialUser = null;

            try
            {
                // An inline client-secrets document is turned into ASCII bytes and a MemoryStream,
                // because GoogleClientSecrets.Load reads from a stream.
                string charSt = "{\"installed\":{\"client_id\":\"YOUR_CLIENT_ID.apps.googleusercontent.com\",\"project_id\":\"YOUR_PROJECT_ID\",\"auth_uri\":\"https://accounts.google.com/o/oauth2/auth\",\"token_uri\":\"https://www.googleapis.com/oauth2/v3/token\",\"auth_provider_x509_cert_url\":\"https://www.googleapis.com/oauth2/v1/certs\",\"client_secret\":\"YOUR_CLIENT_SECRET\",\"redirect_uris\":[\"urn:ietf:wg:oauth:2.0:oob\",\"http://localhost\"]}}";

                byte[] bt = Encoding.ASCII.GetBytes(charSt);
                MemoryStream fb = new MemoryStream(bt);

                // FileDataStore with true treats credPath as a full path, not a folder name under
                // the user's profile.
                string credPath = App.LocalAppDataFolder + @"\token";
                UserCredential credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                GoogleClientSecrets.Load(fb).Secrets,
                Scopes,
                "user",
                CancellationToken.None,
                new FileDataStore(credPath, true), null);

                PlusService plusService = new PlusService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential
                });

                // A separate try block, so a missing profile field still lets the cleanup run. A
                // profile with no emails or no name throws here and leaves socialUser null.
                try
                {
                    Person person = plusService.People.Get("me").Execute();

                    socialUser = new SocialUser()
                    {
                        Id = person.Id,
                        Name = person.DisplayName,
                        Email = person.Emails.FirstOrDefault().Value,
                        AccessToken = credential.Token.AccessToken,
                        FirstName = person.Name.GivenName,
                        LastName = person.Name.FamilyName,
                        ImageUrl = person.Image.Url.Replace("sz=50", "")
                    };
                }
                catch (Exception)
                {
                }

                try
                {
                    // Deletes the first token file and then the folder, so the cached credential
                    // is not reused by the next Login.
                    if(Directory.Exists(credPath))
                    {
                        File.Delete(Directory.GetFiles(credPath).FirstOrDefault());
                        Directory.Delete(credPath);
                    }
                }
                catch(Exception)
                {

                }
            }
            catch (Exception)
            {
            }
            return socialUser;
        }
    }
}

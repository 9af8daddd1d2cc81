/*
 * Signs a user in with Facebook inside a modal WPF window, then fetches their profile. ShowDialog
 * clears the c_user cookie, points an embedded browser at the OAuth dialog with
 * response_type=token, and blocks until the window closes. WebBrowser_Navigated pulls access_token
 * out of the redirect fragment into the static AccessToken and ends the dialog with true.
 * GetUserAsync must come after a successful ShowDialog, because FacebookService reads that same
 * static token to query the Graph "Me" endpoint and maps the reply into a SocialUser. All state is
 * static, so there is one login window and one token per process.
 */
using Foundation;
using Foundation.AccountApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using WebBrowser = System.Windows.Controls.WebBrowser;

namespace Facebook
{
    public class FacebookAuth
    {
        public static double Width { get; set; } = 600;
        public static double Height { get; set; } = 400;
        /// <summary>
        /// Created once per process and reused by every ShowDialog call; Width and Height are
        /// copied onto it at each call, so changing them only affects the next call.
        /// </summary>
        public static Window LoginWindow { get; set; } = new Window();
        private static WebBrowser webBrowser;
        private static string AppID;
        /// <summary>
        /// Set only by WebBrowser_Navigated, and stays at its previous value if the window closes
        /// without a token redirect.
        /// </summary>
        internal static string AccessToken { get; private set; }
        public static bool? ShowDialog(string appID, string scopes)
        {
            AppID = appID;

            LoginWindow.Height = Height;
            LoginWindow.Width = Width;

            Grid grid = new Grid();
            webBrowser = new WebBrowser();
            webBrowser.Navigated += WebBrowser_Navigated;
            webBrowser.Navigating += WebBrowser_Navigating;
            webBrowser.MessageHook += WebBrowser_MessageHook;

            // Cleared before the first navigation, so the dialog does not start from a cookie left
            // by an earlier sign-in.
            DeleteFacebookCookie();

            string url = $@"https://www.facebook.com/v11.0/dialog/oauth?client_id={AppID}&scope={scopes}&display=popup&redirect_uri=https://www.facebook.com/connect/login_success.html&response_type=token";

            webBrowser.Navigate(url);

            grid.Children.Add(webBrowser);
            LoginWindow.Content = grid;
            // Blocks until the window closes; the result is true only when the token handler set
            // DialogResult, and closing the window any other way gives false.
            return LoginWindow.ShowDialog();
        }

        public static async System.Threading.Tasks.Task<SocialUser> GetUserAsync(string fields = "email,id ,name ,first_name ,last_name ,gender ,birthday ,location ,picture")
        {
            return await FacebookService.GetUserAsync(fields);
        }

        private static void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Only the fragment is read, because with response_type=token the token comes back
            // after '#' rather than in the query.
            var uri = e.Uri.Fragment;

            if (uri.Contains("access_token") && uri.Contains("#"))
            {
                // Replacing the first '#' with '?' lets ParseQueryString treat the fragment as a
                // query: "#access_token=abc&expires_in=60" becomes
                // "?access_token=abc&expires_in=60" and Get returns "abc".
                var regex = new Regex("#");
                uri = regex.Replace(uri, "?", 1);

                AccessToken = HttpUtility.ParseQueryString(uri).Get("access_token");

                LoginWindow.DialogResult = true;
                LoginWindow.Close();
            }
        }

        private static void DeleteFacebookCookie()
        {
            // A c_user cookie with an empty value and an expiry one day in the past, written in
            // RFC 1123 form by the "R" format, which tells the browser to drop it.
            var cookieString = "c_user=; expires={0:R}; path=/;domain =.facebook.com";
            string cookie;

            cookie = string.Format(cookieString, DateTime.UtcNow.AddDays(-1).ToString("R"));
            System.Windows.Application.SetCookie(new Uri("https://www.facebook.com"), cookie);
        }

        private static void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancels navigation to the /r.php path and points the user to the website instead of
            // creating an account in this window.
            if (e.Uri.LocalPath == @"/r.php")
            {
                MessageBox.Show("To create a new account go to www.facebook.com", "Could Not Create Account", MessageBoxButton.OK, MessageBoxImage.Error);
                e.Cancel = true;
            }
        }
        private static IntPtr WebBrowser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Message 130 from the hosted browser closes the login window without setting
            // DialogResult, so ShowDialog returns false; returning IntPtr.Zero with handled left
            // false passes the message on.
            if (msg == 130)
            {
                LoginWindow.Close();
            }
            return IntPtr.Zero;
        }
    }

    internal class FacebookService
    {
        internal static async System.Threading.Tasks.Task<SocialUser> GetUserAsync(string fields)
        {
            try
            {
                var parameters = new Dictionary<string, object>
            {
                { "fields", fields }
            };

                // Any failure in this call or in the mapping below is caught, and the method then
                // returns null.
                var result = await new FacebookClient() { AccessToken = FacebookAuth.AccessToken }.GetTaskAsync("Me", parameters);

                var userInfo = JsonConvert.DeserializeObject<FacebookUserInfo>(result.ToString());

                // ImageURL is built from the user id rather than read from the reply.
                return new SocialUser
                {
                    UserID = userInfo.Id,
                    Name = userInfo.Name,
                    EmailID = userInfo.Email,
                    AccessToken = FacebookAuth.AccessToken,
                    FirstName = userInfo.FirstName,
                    LastName = userInfo.LastName,
                    ImageURL = $@"https://graph.facebook.com/" + userInfo.Id + "/picture?height=260",
                    SocialMediaType = SocialMediaType.Facebook
                };
            }
            catch (Exception ex)
            {
                Debug.WriteLine("This message was unable to reached to GetUserAsync:: " + ex.Message);

            }

            return null;
        }
    }

    /// <summary>
    /// Only email, id, name, first_name and last_name are mapped from the Graph reply; the get-only
    /// Session, UserId and Status cannot be set by the deserializer and stay null, and ImageUrl,
    /// AccessToken and Reason are left unset.
    /// </summary>
    internal class FacebookUserInfo : ISocialUser, Boom3D.IUserRequestResult
    {
        public string Session { get; }

        public string UserId { get; }

        public string Status { get; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        public string ImageUrl { get; set; }

        public string AccessToken { get; internal set; }

        public string Reason { get; set; }
    }
}

using System;

namespace Boom3D
{
    /// <summary>
    /// Const members are copied into calling assemblies at compile time. The static readonly fields
    /// and properties are read at run time.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The maker's service addresses keep their path and take the scheme, host and port of the
        /// BOOM3D_SERVER environment variable when it is set (e.g. http://127.0.0.1:5080, the stand-in
        /// server); unset, they stay as written.
        /// </summary>
        private static string Server(string url)
        {
            string server = System.Environment.GetEnvironmentVariable("BOOM3D_SERVER");
            return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + url.Substring(new Uri(url).GetLeftPart(UriPartial.Authority).Length);
        }

        /// <summary>
        /// FeedbackManager posts feedback to this address.
        /// </summary>
        public static string FeedbackUrl { get { return Server("https://www.vendor.example/faq/lib/contactsupport-mailer-app.php"); } }

        public static string RadioUrl { get { return Server("http://service.radio.example/Pillow/"); } }

        public static string HelpUrl
        {
            // Built on every read, so it appends the current value of Base64DeviceInfo.
            get { return "https://www.vendor.example/boom/help/win/" + Helpers.LibraryHelper.Base64DeviceInfo; }
        }

        public static readonly string SecretKey = "YOUR_SECRET_KEY";

        public static readonly string Platform = "Windows";

        public const string FacebookAppId = "YOUR_FACEBOOK_APP_ID";

        public const string FacebookSecret = "YOUR_FACEBOOK_APP_SECRET";

        public const string LicenseTrialVersionNumber = "1";

        public static readonly string AppId = "com.jalnoza.boom3dwin";

        /// <summary>
        /// User.GetActivePurchase counts only purchases whose AppProductId equals this or
        /// KeyProductId.
        /// </summary>
        public static readonly string AppProductId = "com.jalnoza.boom3dwindweb";

        public static readonly string KeyProductId = "com.jalnoza.boom3dwindkey";// using key

        public static readonly string CompanyName = "Example Sound Ltd.";

        public static readonly string Source = "ws";

        public static string Vendor { get { return "Direct"; } }

        /// <summary>
        /// This is a getter rather than a static field. It reads BaseTracking at call time and does
        /// not depend on field declaration order.
        /// </summary>
        public static string NotificationUrl { get { return BaseTracking + "/wininappoffer/checkinappoffer_v2"; } }

        public static readonly string RadioApiClientId = "YOUR_RADIO_API_CLIENT_ID";

        public static readonly string DefualtPresetTitle = "Windows";

        internal static string DriverDownloadUrl = "https://cdn.vendor.example/Boom/windows/driver/BoomDriver.msi";

        public static readonly string PresetJSONFileVersion = "1.0";

        public static readonly string PaddleId = "PaddleWin";

        internal static string BaseTracking { get { return Server("https://api.vendor.example"); } }

        public static string BaseLoginUrl { get { return Server("https://login.vendor.example/"); } }

        public static string StoreBaseUrl { get { return Server("https://www.vendor.example/store"); } }

        public static string Environment = "PRODUCTION";

        public static string TrialExpiredWebpageUrl { get { return "https://www.vendor.example/boom/thankyou-trialexpired-win-WS"; } }

        public static string MSStoreUrl = "ms-windows-store://pdp/?ProductId=YOUR_STORE_PRODUCT_ID";

        // Account service (Store/WebStoreServices, ClientServices). Getters, so BaseLoginUrl is read at call time.
        public static string AuthenticationUrl { get { return BaseLoginUrl + "api/auth/token"; } }

        public static string ProfileUrl { get { return BaseLoginUrl + "api/profile"; } }

        public static string KeyRegisterUrl { get { return BaseLoginUrl + "api/key/register"; } }

        public static string KeyUnregisterUrl { get { return BaseLoginUrl + "api/key/unregister"; } }

        public static string LogoutUrl { get { return BaseLoginUrl + "api/logout"; } }

        public static string RegisterUrl { get { return BaseLoginUrl + "api/register"; } }

        public static string ResendEmailApi { get { return BaseLoginUrl + "api/email/resend"; } }

        public static string SocialLoginUrl { get { return BaseLoginUrl + "api/login/social"; } }

        public static string EmailLoginUrl { get { return BaseLoginUrl + "api/login"; } }

        public static string CheckAccountUrl { get { return BaseLoginUrl + "api/account/check"; } }

        public static string ForgotPasswordApi { get { return BaseLoginUrl + "api/password/forgot"; } }

        /// <summary>
        /// Partner trial service; TelranixServices appends v1/license.
        /// </summary>
        public static string BaseGDUrl { get { return Server("https://partner.vendor.example/"); } }

        // Older offer and launch reports (Track).
        public static string OfferNotificationUrl { get { return BaseTracking + "/wininappoffer/checkinappoffer"; } }

        public static string TrackLaunch { get { return BaseTracking + "/tracking/launch"; } }

        public static string LaunchCompleteUrl { get { return BaseTracking + "/tracking/install"; } }

        public const string FacebookCallbackUri = "https://www.facebook.com/connect/login_success.html";

        public static readonly string MassiveFAQUrl = "https://www.vendor.example/boom/help/massive";

        public static readonly string MassiveAPITokenID = "YOUR_MASSIVE_API_TOKEN";

    }
}

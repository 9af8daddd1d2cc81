using System;

namespace Boom3D
{
    /// <summary>
    /// Const members are copied into calling assemblies at compile time. The static readonly fields
    /// and properties are read at run time.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// FeedbackManager posts feedback to this address.
        /// </summary>
        public const string FeedbackUrl = "https://www.vendor.example/faq/lib/contactsupport-mailer-app.php";

        public const string RadioUrl = "http://service.radio.example/Pillow/";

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

        private static readonly string BaseTracking = "https://api.vendor.example";

        public static readonly string BaseLoginUrl = "https://login.vendor.example/";

        public static readonly string StoreBaseUrl = "https://www.vendor.example/store";

        public static string Environment = "PRODUCTION";

        public static string TrialExpiredWebpageUrl { get { return "https://www.vendor.example/boom/thankyou-trialexpired-win-WS"; } }

        public static string MSStoreUrl = "ms-windows-store://pdp/?ProductId=YOUR_STORE_PRODUCT_ID";

    }
}

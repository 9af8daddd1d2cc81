using Foundation.Core;

namespace Boom3D.Helpers
{
    /// <summary>
    /// The device-info part of LibraryHelper (it reads App), apart so the rest compiles before App.
    /// </summary>
    public static partial class LibraryHelper
    {
        private static IStore store;
        private static Settings settings;

        /// <summary>
        /// Both services are resolved once, on first use of this class, so they must be registered
        /// with ServiceProvider before then.
        /// </summary>
        static LibraryHelper()
        {
            store = ServiceProvider.Get<IStore>();
            settings = ServiceProvider.Get<Settings>();
        }

        public static string Base64DeviceInfo
        {
            get
            {
                // Packs support details into a single line of "label : value" pairs. It is rebuilt
                // on every read, so it reflects the current license and settings.
                var text = $"App Version : {App.StrAppVersion} Userid : {settings.UserInfo.UserId} Trial Days : {store.License.TrialDays} Purchased : {store.License.IsPurchased} Reseller : {settings.Vendor} Device Model : {settings.WMIProperties.SystemModel} OS Name : {settings.WMIProperties.OSName} OS Version : {settings.WMIProperties.OSVersion} Device Language :{App.SystemLanguageCode} Countly Id : {settings.DeviceID} Driver Version : {settings.WMIProperties.DriverVersion}";
                return Base64Encode(text);
            }
        }
    }
}

/*
 * Sends launch, install-completion and offer-check requests to the tracking endpoints, with fields
 * describing the device, OS, region, vendor and app version. A static Track instance does the
 * posting, and its construction at static initialization fills the static osver and info fields
 * that CompleteInstall and ShowNotification read. Notification sets ShowOffer and runs the offer
 * check, which stores the offer delay and coupon in the settings. When an offer is available, it
 * schedules a NotificationPopup after that delay unless the app has been purchased.
 */
using Boom3D.Core;
using Boom3D.Core.Properties;
using Boom3D.Helpers;
using Boom3D.Models;
using Boom3D.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Boom3D
{
    class Track : ViewModelBase
    {
        /// <summary>
        /// Gates offer scheduling. It is set to true before each check through Notification and
        /// whenever the server reports no offer, and it is set to false once an offer has been
        /// handled.
        /// </summary>
        static bool ShowOffer;
        static DispatcherTimer NotificationTimer;
        static OperatingSystem osver;
        static Assembly info;
        /// <summary>
        /// Declared after osver and info, so the constructor assigns them during static
        /// initialization, before any static method uses them.
        /// </summary>
        static Track track = new Track();

        public Track()
        {
            osver = Environment.OSVersion;
            info = Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or observe its exceptions. The
        /// install date is converted to UTC and sent as Unix seconds; for example, 1970-01-02 00:00
        /// UTC gives 86400.
        /// </summary>
        private async static void ShowNotification()
        {
            var dbl = PersistentSettings.InstallDate;
            dbl = dbl.ToUniversalTime();
            var unixTime = dbl.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;

            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "AppIdentifier", Constants.AppId },
                { "AppName", BoomResources.AppName },
                { "ApplicationId", Constants.AppId },
                { "ApplicationVersion", App.AppVersion },
                { "CountryCode", RegionInfo.CurrentRegion.Name },
                { "CountryName", RegionInfo.CurrentRegion.EnglishName },
                { "DeviceModel", App.SystemModel },
                { "EmailFlag", 0 },
                { "FirstLaunchDate", unixTime.ToString() },
                { "IsInAppOffer", 0 },
                { "LanguageCode", CultureInfo.CurrentUICulture.Name },
                { "WinSerialNumber", LibraryHelper.GetDeviceID() },
                { "OSName", App.OSName },
                { "OSVersion", osver.Version.ToString() },
                { "StoreType", 0 },
                { "StoreVendor", VendorPropertiesViewModel.VendorProperties.VendorId },
                { "TimeZone", CultureInfo.CurrentUICulture.DateTimeFormat.FullDateTimePattern },
                { "platform", Constants.Platform },
                { "lang", App.LanguageCode }
            };

            var users = await track.PostJsonAsync<OfferNotification>(value, Constants.OfferNotificationUrl);
            var result = users;

            if (result != null)
            {
                // The delay and coupon are saved whenever the server returns a response, even when
                // no offer is available.
                Settings.Default.OfferTime = result.InvokeAfter;
                Settings.Default.Coupon = result.OfferCoupon;

                if (result.OfferAvailable == 1)
                {
                    if(ShowOffer)
                    {
                        // Background priority lets the popup wait behind other pending UI work.
                        // The interval is the server-supplied delay in seconds.
                        NotificationTimer = new DispatcherTimer(DispatcherPriority.Background)
                        {
                            Interval = TimeSpan.FromSeconds(Settings.Default.OfferTime)
                        };
                        NotificationTimer.Start();
                        NotificationTimer.Tick += (s, e) =>
                        {
                            // When the app is already purchased, the timer is not stopped, so this
                            // check repeats at every interval and no popup is shown.
                            if (track.IsPurchased)
                                return;
                            Dictionary<string, object> dict = new Dictionary<string, object>
                            {
                                {Helpers.Analytics.Property.Coupon, result.OfferCoupon}
                            };
                            Helpers.Analytics.Instance.RecordEvent(Helpers.Analytics.Event.OfferReceived, dict);
                            new NotificationPopup(result);
                            NotificationTimer.Stop();
                        };
                    }

                    ShowOffer = false;
                }
                else
                    ShowOffer = true;
            }
        }

        internal static void Notification()
        {
            ShowOffer = true;
            ShowNotification();
        }

        /// <summary>
        /// This is also async void, so it runs detached from its caller. LaunchDateTime is today's
        /// date at midnight, formatted with the current culture.
        /// </summary>
        internal async static void CompleteInstall()
        {
            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "ApplicationType", "WebStore" },
                { "win_serial", LibraryHelper.GetDeviceID() },
                { "countryName", RegionInfo.CurrentRegion.EnglishName },
                { "product_name", App.ProductName },
                { "product_version", App.AppVersion},
                { "product_id", Constants.AppId },
                { "LaunchDateTime",  DateTime.Now.Date.ToString() },
                { "system_model",App.SystemModel },
                { "system_os",  $"{App.OSName} {osver.Version.ToString()}" },
                { "country", RegionInfo.CurrentRegion.ToString() },
                { "environment", Constants.Environment },
                { "source", Constants.Source },
                { "store_vendor", VendorPropertiesViewModel.VendorProperties.VendorId },
                { "platform", Constants.Platform },
                { "iron_source_pixel_id", "PIXELID" }
            };

            await track.PostJsonAsync<ClientModel>(value, Constants.LaunchCompleteUrl);
        }

        /// <summary>
        /// Declares local info and osver that hide the static fields. The product name and version
        /// come from the executing assembly's metadata, not from App.
        /// </summary>
        internal async static Task<ClientModel> Launch()
        {
            var info = Assembly.GetExecutingAssembly();
            var osver = Environment.OSVersion;

            Dictionary<string, object> value = new Dictionary<string, object>()
            {
                { "ApplicationType", "WebStore" },
                { "win_serial", LibraryHelper.GetDeviceID() },
                { "device_name", Environment.MachineName },
                { "user_account", Environment.UserName },
                { "countly_id", Helpers.Analytics.DeviceId },
                { "countryName", RegionInfo.CurrentRegion.EnglishName },
                { "product_name", info.GetName().Name },
                { "product_version", info.GetName().Version.ToString() },
                { "product_id", Constants.AppId },
                { "LaunchDateTime",  DateTime.Now.Date.ToString() },
                { "system_model",App.SystemModel },
                { "system_os",  $"{App.OSName} {osver.Version.ToString()}" },
                { "country", RegionInfo.CurrentRegion.ToString() },
                { "environment", Constants.Environment },
                { "source", Constants.Source },
                { "store_vendor", VendorPropertiesViewModel.VendorProperties.VendorId },
                { "platform", Constants.Platform }
            };

            return await track.PostJsonAsync<ClientModel>(value, Constants.TrackLaunch);
        }
    }
}

/*
 * Holds offer data read from JSON. OfferConfig carries timing numbers. OfferNotification combines
 * the offer's JSON fields with two commands for the window that shows it. Both commands close that
 * window and record an offer-notification analytics event, and MoreCommand also runs
 * PurchaseCommand first.
 */
using Newtonsoft.Json;
using Boom3D.Core;
using Boom3D.Helpers;
using CountlySDK.CountlyCommon;
using System.Collections.Generic;
using System.Windows;

namespace Boom3D.Models
{
    public class OfferConfig
    {
        /// <summary>
        /// NullValueHandling.Ignore skips a JSON null, so these double properties keep 0 instead of
        /// failing to take a null value.
        /// </summary>
        [JsonProperty("OfferTime", NullValueHandling = NullValueHandling.Ignore)]
        public double OfferTime { get; set; }

        [JsonProperty("RepeatDuration", NullValueHandling = NullValueHandling.Ignore)]
        public double RepeatDuration { get; set; }

        [JsonProperty("ExtendExtraDays", NullValueHandling = NullValueHandling.Ignore)]
        public double ExtendExtraDays { get; set; }
    }

    public class OfferNotification : ViewModelBase
    {
        [JsonProperty("OfferAvailable", NullValueHandling = NullValueHandling.Ignore)]
        public int OfferAvailable { get; set; }

        [JsonProperty("InvokeAfter", NullValueHandling = NullValueHandling.Ignore)]
        public double InvokeAfter { get; set; }

        [JsonProperty("OfferTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string OfferTitle { get; set; }

        [JsonProperty("OfferCoupon", NullValueHandling = NullValueHandling.Ignore)]
        public string OfferCoupon { get; set; }

        [JsonProperty("OfferDesc", NullValueHandling = NullValueHandling.Ignore)]
        public string OfferDesc { get; set; }

        /// <summary>
        /// The object-typed properties without Ignore accept a JSON null as-is, since object can
        /// hold null.
        /// </summary>
        [JsonProperty("EmailAvailable")]
        public object EmailAvailable { get; set; }

        [JsonProperty("UtmSource", NullValueHandling = NullValueHandling.Ignore)]
        public string UtmSource { get; set; }

        [JsonProperty("UtmMedium", NullValueHandling = NullValueHandling.Ignore)]
        public string UtmMedium { get; set; }

        [JsonProperty("UtmCampaign", NullValueHandling = NullValueHandling.Ignore)]
        public string UtmCampaign { get; set; }

        [JsonProperty("store_url")]
        public object StoreUrl { get; set; }

        [JsonProperty("store_id")]
        public object StoreId { get; set; }

        [JsonProperty("store_name")]
        public object StoreName { get; set; }

        [JsonProperty("store_identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string StoreIdentifier { get; set; }

        [JsonProperty("StoreCallBackUrl")]
        public object StoreCallBackUrl { get; set; }

        public RelayCommand MoreCommand { get; private set; }
        public RelayCommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// Both commands expect the window to close as their parameter.
        /// </summary>
        public OfferNotification()
        {
            MoreCommand = new RelayCommand(More);
            CloseWindowCommand = new RelayCommand(CloseWindow);
        }

        /// <summary>
        /// A null parameter does nothing. A value that is not a Window throws InvalidCastException
        /// at the cast.
        /// </summary>
        private void CloseWindow(object obj)
        {
            if (obj != null)
            {
                var window = (Window)obj;
                window.Close();
                RecordOfferAction(Analytics.UserAction_Skip);
            }
        }

        /// <summary>
        /// Casting null gives null, so the check after the cast covers a missing parameter.
        /// PurchaseCommand runs before the window closes.
        /// </summary>
        private void More(object obj)
        {
            var window = (Window)obj;
            if (window != null)
            {
                PurchaseCommand?.Execute(obj);
                window.Close();
                RecordOfferAction(Analytics.UserAction_Buy);
            }
        }

        /// <summary>
        /// The event carries the account type taken from Countly's custom user details, DaysUsed
        /// and OfferCoupon. Reading Custom by key assumes the account-type entry is present.
        /// </summary>
        private void RecordOfferAction(string action)
        {
            Dictionary<string, object> props = new Dictionary<string, object>()
            {
                { Analytics.Property.AccountType, CountlyBase.UserDetails.Custom[Analytics.Property.AccountType] },
                { Analytics.Property.Days, DaysUsed },
                { Analytics.Property.Coupon, OfferCoupon }
            };
            Analytics.Instance.RecordEvent(Analytics.Event.OfferNotification, props);
        }
    }
}

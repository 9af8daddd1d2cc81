/*
 * Fetches offer notifications from a web endpoint and shows them one at a time. FetchNotifications
 * posts locale, version and license-derived fields, then drops unavailable, expired and already
 * shown entries. It sorts the rest by preferred display time into _notifications and arms the
 * shared timer for the earliest. When the timer fires, the item is shown on the UI thread, its
 * campaign name is saved to PreviousCampaigns, and the remaining list is filtered again to arm the
 * next. Store URL params and coupon codes live in Settings.Default.Offer and are cleared when
 * offers expire.
 */
using Boom3D.Helpers;
using Boom3D.Views;
using JalnoZa.Logger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Windows;
using static Foundation.Core.LogConstant;

namespace Boom3D;
public class NotificationManager
{
	#region Member Variables
	private List<NotificationViewModel> _notifications;
	/// <summary>
	/// Static, so every instance shares one timer; each ScheduleNotification replaces it with a new
	/// one.
	/// </summary>
	private static System.Timers.Timer _notificationTimer;
	/// <summary>
	/// Purchase flag captured at fetch time; SelectAndShowNotification shows nothing if it has
	/// changed since.
	/// </summary>
	private bool _initialPurchaseState;
	readonly IWebClient _webClient;
	readonly IAnalytics analytics;
	readonly LicenseInfo _licenseInfo;
	#endregion

	#region Constructor
	public NotificationManager(IWebClient webClient, IAnalytics analyticsLogger, IStore store)
	{
		_webClient = webClient;
		analytics = analyticsLogger;
		_licenseInfo = store.License;

		ShowTestNotification();
	}
	#endregion

	#region Private Properties

	/// <summary>
	/// Sent as expired_day, and zero unless expired. E.g. a logged-in user on launch day 42 gives
	/// 12, and a logged-out one on day 20 gives 5.
	/// </summary>
	private double ExpiredDays
	{
		get
		{
			if (_licenseInfo.IsExpired)
			{
				if (_licenseInfo.IsLoggedIn)
					return _licenseInfo.CurrentLaunchDay - 30;  //30 Days from Limited plan activated
				else
					return _licenseInfo.CurrentLaunchDay - 15; //15 days from Trial expired
			}
			return 0;
		}
	}
	/// <summary>
	/// Checked in order, so a purchase wins over any day count. E.g. day 20, logged in and
	/// unpurchased gives TrialExtended; day 40, unpurchased and not expired, falls through to
	/// Purchased.
	/// </summary>
	private AppState UserType
	{
		get
		{
            if (_licenseInfo.IsPurchased)
                return AppState.Purchased;
            else if ((int)_licenseInfo.CurrentLaunchDay <= 15)  //Trial
                return AppState.Trial;
            else if (_licenseInfo.IsLoggedIn && (int)_licenseInfo.CurrentLaunchDay > 15 && (int)_licenseInfo.CurrentLaunchDay <= 30)  //Limited plan activated
                return AppState.TrialExtended;
            else if (_licenseInfo.IsExpired)
                return AppState.Expired;
            else
                return AppState.Purchased;
        }
	}
	#endregion

	#region Public Methods

	public void FetchNotifications()
	{
		// fetch Notification
		GetNotifications();
	}
	#endregion

	#region Private Methods
	private static void ShowTestNotification()
	{
    }

    #region Get Notification
    /// <summary>
    /// async void, so FetchNotifications cannot await it. user_type is the lower-cased AppState
    /// name, e.g. "trialextended"; a null response ends the fetch with nothing queued.
    /// </summary>
    private async void GetNotifications()
	{
		_initialPurchaseState = _licenseInfo.IsPurchased;
		var jsonObject = new Dictionary<string, object>
	   {
		   {"country",App.SystemCountryCode},
		   {"user_type",UserType.ToString().ToLower()},
		   {"trial_day",(int)_licenseInfo.CurrentLaunchDay },
		   {"lang",App.SystemLanguageCode},
		   {"app_version", App.StrAppVersion },
           {"expired_day", (int)ExpiredDays },
           {"schema_version", 2 },
	   };

		var offerModel = await _webClient.PostAsync<NotificationModel>(jsonObject, Constants.NotificationUrl);
		if (offerModel is null)
			return;
		RemoveBlankNotifications(offerModel.Notifications);
		QueueNotifications(offerModel.Notifications);
	}

	private void QueueNotifications(List<NotificationViewModel> notifications)
	{
		// Also reached from NextNotification after each display, so an empty list ends the chain.
		if (notifications.Count < 1)
			return;
		var notification = FilterNotifications(notifications);
		PrepareNotification(notification);
	}

	private NotificationViewModel FilterNotifications(List<NotificationViewModel> notifications)
	{
		// IsNotificationExpired clears the saved URL params and coupon for each expired entry it
		// removes. TrackExpiryForNotification then starts a 15-minute check timer for every
		// remaining entry before dropping campaigns already shown.
		notifications.RemoveAll(n => IsNotificationExpired(n));
		notifications.RemoveAll(n => TrackExpiryForNotification(n));
		// Times are parsed with the current culture, and an unparseable one throws
		// FormatException. The sorted list becomes the shared queue that NextNotification removes
		// from.
		_notifications = notifications.OrderBy(x => Convert.ToDateTime(x.PreferredDisplayTime)).ToList<NotificationViewModel>();
		return _notifications.FirstOrDefault();
	}
	private void PrepareNotification(NotificationViewModel notification)
	{
		if (notification is null)
			return;
		//Set Source and coupon to settings to track if user bought .
		if (!string.IsNullOrEmpty(notification.StoreUrlParams))
			Foundation.Core.Settings.Default.Offer.StoreUrlParams = notification.StoreUrlParams;
		if (!string.IsNullOrEmpty(notification.CouponCode))
			Foundation.Core.Settings.Default.Offer.CouponCode = notification.CouponCode;
		// Start count down to display the purchase notification
		var currentTime = DateTime.Now;
		var displayTime = Convert.ToDateTime(notification.PreferredDisplayTime);
		// Delay in seconds: a display time 10 minutes ahead gives 600, and one already passed
		// gives 120.
		if (currentTime < displayTime)
			Foundation.Core.Settings.Default.Offer.OfferTime = displayTime.Subtract(currentTime).TotalSeconds;
		else             // If already elapsed. Show on next 2Mins.
			Foundation.Core.Settings.Default.Offer.OfferTime = 120;
		ScheduleNotification(notification);
	}
	private void ScheduleNotification(NotificationViewModel notification)
	{
		_notificationTimer = new System.Timers.Timer();
		// OfferTime is in seconds, so 600 becomes 600000 milliseconds.
		_notificationTimer.Interval = TimeSpan.FromSeconds(Foundation.Core.Settings.Default.Offer.OfferTime).TotalMilliseconds;
		_notificationTimer.Start();
		// Elapsed runs on a pool thread, so display is marshalled to the UI thread. The campaign
		// is saved before NextNotification so the next filter pass drops it, and Stop keeps this
		// auto-resetting timer from firing the same item again.
		_notificationTimer.Elapsed += (s, e) =>
		{
			//call function to select and show notification
			Application.Current.Dispatcher.Invoke(() => { SelectAndShowNotification(notification); });

			//Save show it, So it can be filtered while getting notifications again.
			Foundation.Core.Settings.Default.Offer.PreviousCampaigns.Add(notification.CampaignName);
			_notificationTimer.Stop();
			// Start the Next Notification.
			NextNotification(notification);
		};
	}

	private void NextNotification(NotificationViewModel notification)
	{
		_notifications.Remove(notification);
		QueueNotifications(_notifications);
	}

    private async void SelectAndShowNotification(NotificationViewModel notification)
    {
        // Paid users get no FromBoom offers, and nothing is shown or logged if the purchase state
        // changed since the fetch.
        if (_licenseInfo.IsPurchased && notification.Type == NotificationType.FromBoom)
            return;

        if (_initialPurchaseState != _licenseInfo.IsPurchased)
            return;

        var consumed = false;
		// The Native theme tries a toast first; the NotificationUI window is used if the toast
		// call returns false, or for any other theme.
		if (notification.Theme is NotificationTheme.Native)
			consumed = await ToastManager.ShowToastWithImage(notification);

		if (!consumed)
		{
            var newNotificaion = new NotificationUI(notification);
            newNotificaion.Show();
        }

        var logMetaData = new Dictionary<string, object>
			{
				{Property.CampaignName,notification.CampaignName},
				{Property.Campaign,notification.Campaign},
				{Property.Coupon,notification.CouponCode}
			};
        analytics.RecordEvent(Event.OfferReceived, logMetaData);
    }

	private bool IsNotificationExpired(NotificationViewModel notification)
	{
		var displayTime = Convert.ToDateTime(notification.PreferredDisplayTime);
		var expiryTime = displayTime.AddHours(notification.ExpiryHours);
		// Expiry is display time plus ExpiryHours, e.g. 09:00 with 48 hours expires at 09:00 two
		// days later. Any single expired entry clears the saved offer settings.
		if (DateTime.Now > expiryTime)
		{
			Foundation.Core.Settings.Default.Offer.StoreUrlParams = "";
			Foundation.Core.Settings.Default.Offer.CouponCode = "";
			return true;
		}
		return false;
	}

	private bool TrackExpiryForNotification(NotificationViewModel notification)
	{
		SetExpiryTimer(notification);
		return Foundation.Core.Settings.Default.Offer.PreviousCampaigns.Contains(notification.CampaignName);
	}
	private static void SetExpiryTimer(NotificationViewModel notification)
	{
		var displayTime = Convert.ToDateTime(notification.PreferredDisplayTime);
		var endTime = displayTime.AddHours(notification.ExpiryHours);
		var offerResetTimer = new System.Timers.Timer();
		// Polls every 15 minutes; once the end time passes, it clears the saved URL params and
		// coupon and stops itself.
		offerResetTimer.Interval = TimeSpan.FromMinutes(15).TotalMilliseconds;
		offerResetTimer.Start();
		offerResetTimer.Elapsed += (s, e) =>
		{
			if (DateTime.Now > endTime)
			{
				Foundation.Core.Settings.Default.Offer.StoreUrlParams = "";
				Foundation.Core.Settings.Default.Offer.CouponCode = "";
				offerResetTimer.Stop();
			}
		};
	}

	private static void RemoveBlankNotifications(List<NotificationViewModel> notifications)
	{
		// All is true for an empty list, so the saved offer settings are also cleared when no
		// entries remain.
		notifications.RemoveAll(x => x.Status is NotificationStatus.NotAvailable);
		if (notifications.All(n => n.Type != NotificationType.FromBoom))
		{
			Foundation.Core.Settings.Default.Offer.StoreUrlParams = "";
			Foundation.Core.Settings.Default.Offer.CouponCode = "";
		}
	}
	#endregion


	#endregion
}

/*
 * Holds one notification as sent by the server, together with the UI actions on it. Json.NET fills
 * the public properties from snake-case keys and reads enums as strings; Title, Description and
 * AdImage reshape that data for display. The CommunityToolkit generators turn isDownloadCompleted
 * into an observable IsDownloadCompleted property. They also turn the two RelayCommand methods
 * into CloseWindowCommand and MoreCommand, each taking the window to close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Foundation.Core.LogConstant;
using ContentType = Foundation.Api.ContentContainerType;

namespace Boom3D;

public partial class NotificationViewModel : ViewModelBase
{
	#region Member Variables
	private string _title;
	private string _discription;
	private readonly IStore _store;
	private readonly LicenseInfo _license;
	private readonly IDialogService _dialogService;
	private readonly Settings _settings;
	[ObservableProperty]
	bool isDownloadCompleted;
    #endregion

    #region Constructor
    /// <summary>
    /// The store comes from ServiceProvider rather than a parameter; its license is read once here
    /// for the day count used in More.
    /// </summary>
    public NotificationViewModel(IDialogService dialogService, Settings settings)
    {
        _store = ServiceProvider.Get<IStore>();
        _license = _store.License;
        _dialogService = dialogService;
        _settings = settings;
    }
	#endregion

	#region Public Properties
	/// <summary>
	/// With NullValueHandling.Ignore, a JSON null leaves Type at its default enum value.
	/// </summary>
	[JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
	[JsonConverter(typeof(StringEnumConverter))]
	public NotificationType Type { get; set; }

	[JsonProperty("theme")]
	[JsonConverter(typeof(StringEnumConverter))]
	public NotificationTheme Theme { get; set; }

	[JsonProperty("content_type")]
	[JsonConverter(typeof(StringEnumConverter))]
	public ContentType ContentType { get; set; }
	
	[JsonProperty("status")]
	[JsonConverter(typeof(StringEnumConverter))]
	public NotificationStatus Status { get; set; }

	[JsonProperty("bgcolor")]
	public string Bgcolor { get; set; }

	[JsonProperty("offer_text")]
	public string OfferText { get; set; }

	/// <summary>
	/// Kept as text; NotificationManager parses it with Convert.ToDateTime and adds ExpiryHours to
	/// it to find when the offer expires.
	/// </summary>
	[JsonProperty("preferredDisplayTime")]
	public string PreferredDisplayTime { get; set; }

	[JsonProperty("expiryHours")]
	public long ExpiryHours { get; set; }

	[JsonProperty("store_url_params", NullValueHandling = NullValueHandling.Ignore)]
	public string StoreUrlParams { get; set; }

	[JsonProperty("campaign_name")]
	public string CampaignName { get; set; }

	[JsonProperty("title")]
	public string Title
	{
		// Replaces every <name> with the signed-in user's name, or removes it otherwise; e.g. "Hi
		// <name>!" becomes "Hi !" when logged out. Null or empty is returned as is.
		get
		{
			if (string.IsNullOrEmpty(_title))
				return _title;
			if (_title.Contains("<name>"))
			{
				if (Foundation.Core.Settings.Default.UserInfo.IsLoggedIn)
					return _title.Replace("<name>", Foundation.Core.Settings.Default.UserInfo.UserName);

				else
					return _title.Replace("<name>", "");
			}
			else
				return _title;
		}
		set
		{
			_title = value;
		}
	}

	[JsonProperty("cancel_btn_title")]
	public string CancelBtnTitle { get; set; }

	[JsonProperty("coupon_code", NullValueHandling = NullValueHandling.Ignore)]
	public string CouponCode { get; set; }

	[JsonProperty("description")]
	public string Description
	{
		get
		{
			// Turns the two-character text backslash-n from the JSON into real line breaks; null
			// or empty is returned unchanged.
			if (string.IsNullOrEmpty(_discription))
				return _discription;
			if (_discription.Contains("\\n"))
				return _discription.Replace("\\n", "\n");
			else
				return _discription;
		}

		set
		{
			_discription = value;
		}
	}
	[JsonProperty("media_url_sd")]
	public Uri MediaUrlSd { get; set; }

	[JsonProperty("media_url_hd")]
	public Uri MediaUrlHd { get; set; }

    [JsonProperty("cancel_btn_txt_color")]
	public string CancelBtnTxtColor { get; set; }

	[JsonProperty("campaign", NullValueHandling = NullValueHandling.Ignore)]
	public string Campaign { get; set; }

	[JsonProperty("cta_bg", NullValueHandling = NullValueHandling.Ignore)]
	public string CtaBg { get; set; }

	[JsonProperty("cta_title_txt_color", NullValueHandling = NullValueHandling.Ignore)]
	public string CtaTitleTxtColor { get; set; }

	[JsonProperty("cta_title", NullValueHandling = NullValueHandling.Ignore)]
	public string CtaTitle { get; set; }

	[JsonProperty("cta_url", NullValueHandling = NullValueHandling.Ignore)]
	public string CtaUrl { get; set; }
	public ImageSource AdImage
    {
        // Builds a new BitmapImage on each read, and only for image content with an HD URL. The SD
        // URL is not used here, and other content gives null.
        get
        {
			if (ContentType is ContentType.Image && MediaUrlHd is not null)
			{
				var image = new BitmapImage();
				// Both completion and failure set the flag, so it marks the end of the download
				// attempt, not success. The handlers are attached before EndInit, so a download
				// started there is observed.
				image.DownloadCompleted += (s, e) =>
				{
					IsDownloadCompleted = true;
				};
				image.DownloadFailed+= (s, e) =>
				{
					IsDownloadCompleted = true;
				};
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.Default;
				image.UriSource = MediaUrlHd;
				image.EndInit();
				return image;
			}
			return null;
        }
    }
    #endregion


    #region Commands
    [RelayCommand]
    void CloseWindow(System.Windows.Window arg)
    {
        if (arg != null)
        {
            arg.Close();
        }
    }
    [RelayCommand]
    void More(System.Windows.Window arg)
    {
		// Without a window nothing happens, not even the purchase or the analytics event.
		if (arg != null)
		{
            // FromBoom offers go to Purchase and log the buy action with campaign and coupon.
            // Other types log PurchaseStarted and open CtaUrl in the default browser. The window
            // closes either way.
            if (Type is NotificationType.FromBoom)
			{
				Purchase();
				var metaData = new Dictionary<string, object>
				{
					{ Property.Action, Foundation.Core.LogConstant.UserAction_Buy},
					{Property.CampaignName,CampaignName},
					{Property.Campaign,Campaign},
					{Property.Coupon,CouponCode}
				};
				analytics.RecordEvent(Event.OfferNotification, metaData);
            }
			else
			{
                // Days counts whole days since acquisition, e.g. 10 days and 5 hours gives 10.
                var data = new Dictionary<string, object>
                    {
						{Property.Days,(DateTime.Now-_license.AquisitionDateTime).Days }
                    };

                analytics.RecordEvent(Event.PurchaseStarted, data);
                Helpers.LibraryHelper.StartDefaultBrowser(CtaUrl);
            }
            arg.Close();
        }
    }
    #endregion
}

/*
 * Shows an offer notification window whose content comes from a NotificationViewModel, which is
 * also its data context. When the window loads it plays a video or shows an image, and stretches
 * that element to at least the window's height. A finished video is rewound to its start. Closing
 * the window records an analytics event with the offer's campaign and coupon details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AqiTechTips;
using Foundation.Api;
using Foundation.Core;
using JalnoZa.Logger;
using Boom3D.Helpers;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for NotificationUI.xaml
    /// </summary>
    public partial class NotificationUI : Window
    {
        private readonly NotificationViewModel offer;
        private readonly IAnalytics analytics;

        public NotificationUI(NotificationViewModel offer)
        {
            this.offer = offer;
            DataContext = offer;
            InitializeComponent();
            analytics = ServiceProvider.Get<IAnalytics>();
            Loaded += NotificationPopup_Loaded;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Every close is logged as a cancel action, whatever caused it, along with the
            // campaign name, campaign and coupon code.
            var properties = new Dictionary<string, object>
            {
                { LogConstant.Property.Action, LogConstant.UserAction_Cancel },
                { LogConstant.Property.CampaignName, offer.CampaignName },
                { LogConstant.Property.Campaign, offer.Campaign },
                { LogConstant.Property.Coupon, offer.CouponCode }
            };

            analytics.RecordEvent(LogConstant.Event.OfferNotification, properties);
        }

        private void NotificationPopup_Loaded(object? sender, RoutedEventArgs e)
        {
            // Video content gets the HD media address, while image content is only resized.
            if (offer.ContentType == ContentContainerType.Video)
            {
                Media.Source = offer.MediaUrlHd;
                if (Media.Height < Height)
                {
                    Media.Height = Height;
                }
            }
            else
            {
                if (Image.Height < Height)
                {
                    Image.Height = Height;
                }
            }
        }

        private void Media_MediaEnded(object? sender, RoutedEventArgs e)
        {
            Media.Position = TimeSpan.Zero;
        }
    }
}

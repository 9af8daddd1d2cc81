/*
 * Sets up the DevMate framework at startup and shows its crash-report dialog with machine details
 * attached. Init fills the framework's static settings before calling ApplicationStarted.
 * ShowCrashDialog fills the shared feedback settings for each report and clears them once the
 * dialog call returns.
 */
using DevMateKit.Logging;
using System;
using Boom3D.ViewModels;
using System.Collections.Generic;
using DevMateKit.DMFeedback.API;
using DevMateKit.DMFeedback.UI;
using DevMateKit.DMFramework;
using DevMateKit.DMTracking.API;
using Boom3D.Core.Properties;
using Boom3D.Core;
using System.Globalization;

namespace Boom3D.Helpers
{

    public static class Devmate
    {
        public static void Init()
        {
            try
            {
                // Culture lookup is wrapped so that a failure only skips localization and the rest
                // of Init still runs.
                DMFrameworkSettings.Localization = CultureInfo.CurrentUICulture.ToString();
            }
            catch(Exception)
            {
            }

            DMFrameworkSettings.CompanyName = Constants.CompanyName;
            DMFrameworkSettings.ApplicationName = BoomResources.AppName;
            DMFrameworkSettings.ApplicationVersion = App.AppVersion;
            DMFeedbackWindowController.BigIconSource = App.LogoPathLarge;
            DMFeedbackFrameworkSettings.LogFilePath = App.LogFile;
            DMFrameworkSettings.ApplicationBundleId = "<DEVMATE_APPLICATION_BUNDLE_ID>";
            DMFrameworkSettings.PublicRSAKey = "<DEVMATE_REPORTING_PUBLIC_RSA_KEY>";
            DevMateKit.DMUpdates.API.DMUpdatesFrameworkSettings.PublicDSAKey = "<DEVMATE_UPDATES_PUBLIC_DSA_KEY>";
            // Called only after every setting above has been assigned.
            TrackingFramework.Current.ApplicationStarted();
        }

        /// <summary>
        /// Swallows every exception, so reporting a crash cannot itself raise another one.
        /// </summary>
        internal static void ShowCrashDialog(Exception exception)
        {
            try
            {
                Dictionary<string, string> crashData = new Dictionary<string, string>();
                crashData.Add("SystemModel", App.SystemModel);
                crashData.Add("OSName", App.OSName);
                crashData.Add("Language", App.LanguageCode);
                crashData.Add("OSVersion", Environment.OSVersion.ToString());
                // Countly device id; null if Analytics.StartSession has not yet reached its device
                // id lookup.
                crashData.Add("C_ID", Analytics.DeviceId);
                crashData.Add("Is64BitProcessor", Convert.ToString(Environment.Is64BitProcess));
                crashData.Add("Is64BitOperatingSystem", Convert.ToString(Environment.Is64BitOperatingSystem));
                foreach (KeyValuePair<string, string> data in crashData)
                {
                    DMFeedbackFrameworkSettings.ApplicationSettings.Add(data.Key, data.Value);
                }
                // The machine details travel through the shared ApplicationSettings, so they must
                // be added before the dialog is shown.
                DMFeedbackWindowController.ShowCrashReportDialog(exception, FeedbackTypes.CrashReport);
                if (DMFeedbackFrameworkSettings.ApplicationSettings.Count > 0)
                {
                    // Cleared afterwards so the next crash report starts from an empty set instead
                    // of this report's entries.
                    DMFeedbackFrameworkSettings.ApplicationSettings.Clear();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

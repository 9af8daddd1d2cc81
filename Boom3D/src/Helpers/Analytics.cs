/*
 * Wraps the Countly SDK behind one shared instance for starting and ending sessions, recording
 * events and reporting exceptions. It also holds the string constants used as event names, user
 * actions and segmentation keys. StartSession must run first: it configures and awaits SDK
 * initialization, then sets the store-vendor user detail, begins the session and stores the device
 * id. Both RecordEvent overloads attach the vendor id again, as a user detail and as segmentation,
 * on every event. RecordException sends exception details as segmentation and falls back to
 * sending without them.
 */
using CountlySDK;
using CountlySDK.CountlyCommon;
using CountlySDK.Entities;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Boom3D.ViewModels;
using Boom3D.Helpers;

namespace Boom3D.Helpers
{
    internal class Analytics
    {
        /// <summary>
        /// Stays null until StartSession has awaited SDK initialization and then the device id
        /// lookup; Devmate's crash dialog reads it, so a crash before that point reports no id.
        /// </summary>
        public static string DeviceId
        {
            get;set;
        }
        private static readonly string AppKey = "<COUNTLY_APP_KEY>";
        private static readonly string ServerUrl = "https://analytics.example";

        /// <summary>
        /// Shared instance the app calls through; all state lives in static members or the SDK, so
        /// the instance itself carries none.
        /// </summary>
        public static readonly Analytics Instance = new Analytics();
        /// <summary>
        /// Declared async void, so callers cannot await it and get no signal when DeviceId or the
        /// session is ready.
        /// </summary>
        public async void StartSession()
        {
            CountlyConfig config = new CountlyConfig();
            config.appKey = AppKey;
            config.serverUrl = ServerUrl;
            config.appVersion = App.StrAppVersion;
            // No device id is supplied here; the SDK picks one by its multiple-fields method, and
            // GetDeviceId below reads back the result.
            config.deviceIdMethod = Countly.DeviceIdMethod.multipleFields;
            // Awaited before UserDetails or the session are touched, since those calls work on the
            // configured SDK.
            await Countly.Instance.Init(config);
            // Tags the user with the store vendor id from the view model, the same value each
            // RecordEvent overload adds again.
            CountlyBase.UserDetails.Custom.Add(Analytics.Property.StoreVendor, VendorPropertiesViewModel.VendorProperties.VendorId);
            Countly.Instance.SessionBegin();
            // Read only after SessionBegin, so DeviceId is set late in startup; an exception in
            // any earlier step leaves it null.
            DeviceId = await CountlyBase.GetDeviceId();
            CountlySDK.CountlyCommon.CountlyBase.IsLoggingEnabled = true;
        }

        /// <summary>
        /// Returns the SDK task unawaited, so the caller decides whether to wait for the session
        /// end to be sent.
        /// </summary>
        public System.Threading.Tasks.Task EndSession()
        {
            return Countly.Instance.SessionEnd();
        }

        /// <summary>
        /// Records one occurrence (count 1) of the named event, with only the store vendor segment.
        /// </summary>
        public void RecordEvent(string Event)
        {
            CountlyBase.UserDetails.Custom.Add(Analytics.Property.StoreVendor, VendorPropertiesViewModel.VendorProperties.VendorId);
            Segmentation segmentation = new Segmentation();
            segmentation.Add(Analytics.Property.StoreVendor, VendorPropertiesViewModel.VendorProperties.VendorId);
            CountlyBase.RecordEvent(Event, 1, segmentation);
        }

        /// <summary>
        /// Records one occurrence of the named event, with the store vendor segment plus one
        /// segment entry per property.
        /// </summary>
        public void RecordEvent(string Event, Dictionary<string, object> properties)
        {
            CountlyBase.UserDetails.Custom.Add(Analytics.Property.StoreVendor, VendorPropertiesViewModel.VendorProperties.VendorId);
            Segmentation segmentation = new Segmentation();
            segmentation.Add(Analytics.Property.StoreVendor, VendorPropertiesViewModel.VendorProperties.VendorId);
            foreach (KeyValuePair<string, object> keyValuePair in properties)
            {
                // Convert.ToString uses the current culture, so a value of 0.75 is sent as "0.75"
                // under en-US but as "0,75" under de-DE, and a null value becomes an empty string.
                segmentation.Add(keyValuePair.Key, Convert.ToString(keyValuePair.Value));
            }
            CountlyBase.RecordEvent(Event, 1, segmentation);
        }

        /// <summary>
        /// Exposes the SDK's shared user details, so callers can set profile fields without
        /// referencing CountlyBase.
        /// </summary>
        public CountlyUserDetails UserDetails
        {
            get { return CountlyBase.UserDetails; }
        }

        /// <summary>
        /// These strings are sent verbatim as segmentation values or event names, so changing one
        /// changes what appears in reports and separates it from data recorded under the old text.
        /// </summary>
        internal static readonly string AccountType_Email = "Email";
        internal static readonly string AccountType_Facebook = "Facebook";
        internal static readonly string AccountType_Google = "Google";

        internal static readonly string UserAction_CreateAccount = "Create Account";
        internal static readonly string UserAction_Buy = "Buy";
        internal static readonly string UserAction_SignIn = "Sign In";
        internal static readonly string UserAction_Skip = "Skip";
        internal static readonly string UserAction_SignUp = "SignUp";
        internal static readonly string UserAction_Back = "Back";
        internal static readonly string UserAction_Facebook = "Facebook";
        internal static readonly string UserAction_Google = "Google";

        internal static readonly string UserAction_Like = "Like";
        internal static readonly string UserAction_Follow = "Follow";
        internal static readonly string UserAction_Support = "Support";
        internal static readonly string UserAction_DownloadManual = "Download Manual";

        internal static readonly string Loopback_Login_Success = "Loopback: Login Success";
        internal static readonly string Loopback_Success = "Loopback: Success";
        internal static readonly string Tray_Left_Click = "Tray : Left Click";
        internal static readonly string MainWindowVisibility = "Main Window Visibility";
        internal static readonly string UserAction_Logout = "Logout";

        internal static readonly string UserAction_SendForgotPassword = "Password Send";
        internal static readonly string UserAction_ResendEmail = "Resend Email";
        internal static readonly string UserAction_Download = "Download";
        internal static readonly string UserAction_Cancel = "Cancel";
        internal static readonly string Expired = "Expired";
        internal static readonly string DefaultTrial = "Default Trial";
        internal static readonly string ExtendedTrial = "Extended Trial";

        /// <summary>
        /// Event names passed as the first argument to RecordEvent; reports group events by this
        /// text.
        /// </summary>
        public static class Event
        {
            public static readonly string StartBoomin = "Onboarding: Start Boomin";
            public static readonly string OnboardingContinue =  "Onboarding: Continue";
            public static readonly string OnboardingSkip =  "Onboarding: Skip";
            public static readonly string OnboardingReplay = "Onboarding: Replay";
            public static readonly string MainWindowClosed = "Boom Main Window Closed";
            public static readonly string SpeakerSettingsClosed = "3D settings screen closed";
            public static readonly string LaunchScreen = "Launch Screen";
            public static readonly string SignupScreen = "Sign Up Screen";
            public static readonly string SigninScreen = "Sign In Screen";
            public static readonly string ForgotPasswordScreen = "Forgot Password Screen";
            internal static readonly string ConfirmationScreen = "Confirmation Screen";
            internal static readonly string OfferNotification = "Offer Notification";
            public static readonly string About = "About";
            internal static readonly string Settings = "Settings";
            public static readonly string Help = "Help";
            public static readonly string TrialExpiryPopup = "Trial Expiry Popup";
            public static readonly string ProfileScreen = "Profile Screen";
            public static readonly string BuyPopup = "Buy Dialog";
            public static readonly string PurchaseStarted = "Purchase Started";
            public static readonly string PurchaseSuccessful = "Purchase Completed";
            public static readonly string Login = "Login";
            public static readonly string LoginSuccess = "Login Success";
            public static readonly string AccountCreated =  "Account Created";
            internal static readonly string OfferReceived = "Offer Received";
            internal static readonly string PresetSaved =  "Preset Saved";
            internal static readonly string Feedback =  "Feedback";
            internal static readonly string UpdateNotification =  "Update Notification";
            internal static readonly string FirstLaunch = "First Launch";
        }

        /// <summary>
        /// Segmentation keys for RecordEvent properties; StoreVendor is the key both overloads add
        /// themselves.
        /// </summary>
        public static class Property
        {
            internal static readonly string EffectState = "Boom Effect state";
            internal static readonly string Volume = "Windows system volume";
            internal static readonly string HeadphoneType = "Headphone Type";
            internal static readonly string ActiveEffect =  "Effect Name";
            internal static readonly string EffectIntensity =  "Effect Intensity";
            internal static readonly string EQState =  "EQ state";
            internal static readonly string AdvancedMode =  "Advanced mode state";
            internal static readonly string ActivePreset =  "Active preset";
            internal static readonly string Preset =  "Preset";
            internal static readonly string AccountType =  "Account Type";
            internal static readonly string Context =  "Context";
            internal static readonly string Action =  "User Action";
            internal static readonly string Days =  "Days";
            internal static readonly string Date =  "Date";
            internal static readonly string ProductId =  "Product ID";
            internal static readonly string Quantity =  "Quantity";
            internal static readonly string Coupon =  "Coupon";
            internal static readonly string PurchaseCompleted =  "Purchase Completed";
            internal static readonly string StoreVendor =  "Store Vendor";
            internal static readonly string OnboardingSkipVideoTime =  "Onboarding Skip Video Time";
            internal static readonly string TrialState =  "Trial State";
            internal static readonly string EQValues = "EQ Values";
            internal static readonly string CurrentVersion = "Current Version";
            internal static readonly string UpdateVersion = "Update Version";

        }

        /// <summary>
        /// Sends the exception to Countly, flagged as unhandled when IsUnhandled is true, with
        /// message, HResult, inner exception, source and target site as extra fields.
        /// </summary>
        internal void RecordException(Exception e, bool IsUnhandled = false)
        {
            try
            {
                // For an exception with no inner one, the InnerException entry is an empty string;
                // otherwise it holds the inner message, a newline, then the inner ToString, which
                // repeats that message along with the type and stack.
                Dictionary<string, string> segment = new Dictionary<string, string>() { { "Message", e.Message }, { "HResult", Convert.ToString(e.HResult) }, { "InnerException", e.InnerException != null ? (e.InnerException.Message + "\n" + e.InnerException.ToString()) : "" }, { "Source", e.Source }, { "TargetSite", Convert.ToString(e.TargetSite) } };
                CountlyBase.RecordException(e.Message, e.StackTrace, segment, IsUnhandled);
            }
            catch (Exception)
            {
                // Fallback if building the fields or the first send throws: it resends with only
                // the message and stack, so the report still goes out; an exception here leaves
                // the method.
                CountlyBase.RecordException(e.Message, e.StackTrace, null, IsUnhandled);
            }
        }
    }
}

/*
 * Holds the fixed strings the program reports to analytics. Top-level fields are values, grouped
 * by prefix (account type, user action); Event holds event names and Property holds property
 * names. Each is static readonly rather than const, so other assemblies read the current text at
 * run time instead of a copy compiled into them. The string is what gets sent, so a field can be
 * renamed freely, but editing its text changes the name sent.
 */
namespace Foundation.Core
{
    /// <summary>
    /// Analytics event, property and value names. The values are those of Logger.Analytics.
    /// </summary>
    public static class LogConstant
    {
        public static readonly string AppKey = "YOUR_COUNTLY_APP_KEY";

        /// <summary>
        /// Account kinds are plain text and are not taken from SocialMediaType, whose Google member
        /// is spelled GOOGLE, so the two can't be swapped by name.
        /// </summary>
        public static readonly string AccountType_Email = "Email";
        public static readonly string AccountType_Facebook = "Facebook";
        public static readonly string AccountType_Google = "Google";
        public static readonly string MainWindowVisibility = "Main Window Visibility";
        /// <summary>
        /// Spacing is part of the value: this one has a space on both sides of its colon, unlike
        /// the onboarding event names.
        /// </summary>
        public static readonly string Tray_Left_Click = "Tray : Left Click";
        /// <summary>
        /// Several user actions differ from their field names, so search for the sent text rather
        /// than the field; for example, UserAction_SendForgotPassword is sent as Password Send.
        /// </summary>
        public static readonly string UserAction_Buy = "Buy";
        public static readonly string UserAction_Cancel = "Cancel";
        public static readonly string UserAction_Download = "Download";
        public static readonly string UserAction_DownloadManual = "Download Manual";
        public static readonly string UserAction_Follow = "Follow";
        public static readonly string UserAction_Like = "Like";
        public static readonly string UserAction_ResendEmail = "Resend Email";
        public static readonly string UserAction_SendForgotPassword = "Password Send";
        public static readonly string UserAction_SignUp = "SignUp";
        public static readonly string UserAction_Skip = "Skip";
        public static readonly string UserAction_Support = "Support";

        /// <summary>
        /// Some event names are worded apart from their fields: DriverDownload sends Download
        /// Driver, MainWindowClosed sends Boom Main Window Closed and SpeakerSettingsClosed sends
        /// 3D settings screen closed.
        /// </summary>
        public static class Event
        {
            public static readonly string About = "About";
            public static readonly string ConfirmationScreen = "Confirmation Screen";
            public static readonly string DriverDownload = "Download Driver";
            public static readonly string FirstLaunch = "First Launch";
            public static readonly string Help = "Help";
            public static readonly string InstallDriver = "Install Driver";
            public static readonly string Login = "Login";
            public static readonly string MainWindowClosed = "Boom Main Window Closed";
            public static readonly string OfferNotification = "Offer Notification";
            public static readonly string OfferReceived = "Offer Received";
            /// <summary>
            /// The three onboarding actions and StartBoomin begin with Onboarding followed by a
            /// colon and a space; OnboardingScreen has no colon and so does not share that prefix.
            /// </summary>
            public static readonly string OnboardingContinue = "Onboarding: Continue";
            public static readonly string OnboardingReplay = "Onboarding: Replay";
            public static readonly string OnboardingScreen = "Onboarding Screen";
            public static readonly string OnboardingSkip = "Onboarding: Skip";
            public static readonly string Player = "Player";
            public static readonly string PresetSaved = "Preset Saved";
            public static readonly string PurchaseStarted = "Purchase Started";
            public static readonly string Settings = "Settings";
            public static readonly string SignupScreen = "Sign Up Screen";
            public static readonly string SpeakerSettingsClosed = "3D settings screen closed";
            public static readonly string StartBoomin = "Onboarding: Start Boomin";
            public static readonly string TogglePlayer = "Toggle Player";
            public static readonly string TrialExpiryPopup = "Trial Expiry Popup";
            public static readonly string UpdateNotification = "Update Notification";
            public static readonly string WelcomeScreen = "Welcome Screen";
        }

        /// <summary>
        /// Property names are sent exactly as written, and their case is not uniform (Active preset
        /// beside Current Version), so changing the case changes the name sent.
        /// </summary>
        public static class Property
        {
            public static readonly string AccountType = "Account Type";
            /// <summary>
            /// Action is sent as User Action, ActiveEffect as Effect Name, EffectState as Boom
            /// Effect state and Volume as Windows system volume.
            /// </summary>
            public static readonly string Action = "User Action";
            public static readonly string ActiveEffect = "Effect Name";
            public static readonly string ActivePreset = "Active preset";
            public static readonly string AdvancedMode = "Advanced mode state";
            public static readonly string Campaign = "Campaign";
            public static readonly string CampaignName = "Campaign Name";
            public static readonly string Coupon = "Coupon";
            public static readonly string CurrentVersion = "Current Version";
            public static readonly string Days = "Days";
            public static readonly string EQState = "EQ state";
            public static readonly string EQValues = "EQ Values";
            public static readonly string EffectIntensity = "Effect Intensity";
            public static readonly string EffectState = "Boom Effect state";
            public static readonly string HeadphoneType = "Headphone Type";
            public static readonly string Media = "Media";
            public static readonly string OnboardingSkipVideoTime = "Onboarding Skip Video Time";
            public static readonly string PlayerPlaying = "Player Playing";
            public static readonly string Playing = "Playing";
            public static readonly string Preset = "Preset";
            public static readonly string Radio = "Radio";
            public static readonly string UpdateVersion = "Update Version";
            public static readonly string Volume = "Windows system volume";
        }
    }
}

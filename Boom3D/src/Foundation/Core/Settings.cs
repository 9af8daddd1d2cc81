/*
 * Holds the program's stored settings as one object graph that Newtonsoft.Json reads from and
 * writes to one file. Load builds a fresh instance whose property initializers supply the
 * defaults, then lays the file's contents over them; Save writes the whole graph back to the same
 * path. Settings.Default is created on first use of the type, and it is the instance the service
 * container hands out, so a change made anywhere is written by any later Save. Several nested
 * groups raise PropertyChanged for data binding; their [ObservableProperty] fields become
 * generated public properties, which is why the containing classes are partial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Foundation.Core
{
    /// <summary>
    /// The program's settings, in groups. Default is loaded from a JSON file under the local
    /// application-data folder and written back by Save.
    /// </summary>
    public partial class Settings
    {
        /// <summary>
        /// Resolves to the current user's local application-data folder plus a program subfolder;
        /// that folder may not exist yet, and Save creates it.
        /// </summary>
        public static readonly string DefaultFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Boom3D", "settings.json");

        /// <summary>
        /// Static, so one lock covers every instance: saves from any thread in this process run one
        /// at a time, even for instances bound to different files. It does not coordinate with
        /// other processes.
        /// </summary>
        private static readonly object _saveLock = new object();
        /// <summary>
        /// Set only by Load and never serialized, because Newtonsoft.Json skips private fields that
        /// have no [JsonProperty]. Save needs an instance that came from Load.
        /// </summary>
        private string _filePath;

        /// <summary>
        /// Built by the static initializer on first access to Settings. Any exception from Load,
        /// such as malformed JSON, surfaces as a TypeInitializationException, and the type stays
        /// unusable for the rest of the process.
        /// </summary>
        public static Settings Default { get; } = Load(DefaultFilePath);

        /// <summary>
        /// Reads the settings kept at filePath; a missing file gives the defaults.
        /// </summary>
        public static Settings Load(string filePath)
        {
            // _filePath is set before populating so that the instance can save back to the file it
            // came from.
            var settings = new Settings { _filePath = filePath };
            if (File.Exists(filePath))
            {
                // PopulateObject only overwrites the keys found in the file; missing keys keep
                // their initializer defaults, and unknown keys are ignored. Get-only group
                // properties are filled in place on their existing objects, and the get-only
                // PreviousCampaigns list gets the file's items appended to its empty list.
                JsonConvert.PopulateObject(File.ReadAllText(filePath), settings);
            }
            return settings;
        }

        public void Save()
        {
            lock (_saveLock)
            {
                // CreateDirectory does nothing when the folder already exists, so only the first
                // save actually creates it.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                // WriteAllText replaces the whole file. An exception from serialization or I/O
                // reaches the caller, and the lock is still released.
                File.WriteAllText(_filePath, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
        }

        /// <summary>
        /// Stays empty until VendorProperties.Init copies a reseller id from vendor.json. Once
        /// saved, the stored value is kept on runs where that file is absent.
        /// </summary>
        public string Vendor { get; set; } = "";
        public string DeviceID { get; set; } = "";
        public bool IsFirstRun { get; set; } = true;
        public bool IsPermissionGranted { get; set; }
        public bool AllowDriverUpdate { get; set; } = true;
        public int DriverInstallAttempt { get; set; }
        public bool IsBoomAudioOn { get; set; } = true;
        public bool IsCloseToTrayEnabled { get; set; } = true;
        public bool IsRunOnStartupEnabled { get; set; } = true;
        public bool IsAudioFeedbackOn { get; set; } = true;
        public bool IsVisualFeedbackOn { get; set; } = true;
        public bool IsHotkeyEnabled { get; set; } = true;
        public bool IsMiniMode { get; set; }
        public bool IsOutputDeviceAutoSwitchOn { get; set; } = true;
        public int OutputDeviceTypeIndex { get; set; }
        public bool IsAppsVolumeControllerOn { get; set; }
        public bool IsAutomaticEQEnabled { get; set; }
        public bool IsAutomaticUpdateEnabled { get; set; } = true;
        public bool HasOptedInForMassive { get; set; }
        public bool IsMassiveSupported { get; set; }

        /// <summary>
        /// Groups are get-only and created along with the instance, so they are never null. JSON
        /// loading fills them rather than replacing them, so a caller holding a group reference
        /// keeps seeing the live values.
        /// </summary>
        public AppSettingsGroup AppSettings { get; } = new AppSettingsGroup();
        public EffectsGroup Effects { get; } = new EffectsGroup();
        public EqualizerGroup Equalizer { get; } = new EqualizerGroup();
        public MicrosoftStoreGroup MicrosoftStore { get; } = new MicrosoftStoreGroup();
        public OfferGroup Offer { get; } = new OfferGroup();
        public OnboardingGroup Onboarding { get; } = new OnboardingGroup();
        public PlayerGroup Player { get; } = new PlayerGroup();
        public PlayerDataGroup PlayerData { get; } = new PlayerDataGroup();
        public PlaylistGroup Playlist { get; } = new PlaylistGroup();
        public RadioGroup Radio { get; } = new RadioGroup();
        public UIGroup UI { get; } = new UIGroup();
        public UserInfoGroup UserInfo { get; } = new UserInfoGroup();
        public WMIPropertiesGroup WMIProperties { get; } = new WMIPropertiesGroup();

        /// <summary>
        /// The values behind Boom3D.PersistentSettings, kept in the same file.
        /// </summary>
        [JsonProperty]
        internal PersistentGroup Persistent { get; } = new PersistentGroup();

        public class AppSettingsGroup
        {
            public bool HasUserReviewed { get; set; }
            public int RatingLaunchCount { get; set; }
            public int RatingLaunchCountTarget { get; set; }
        }

        public class EffectsGroup
        {
            public bool Is3DSurroundOn { get; set; } = true;
            public bool IsAmbienceOn { get; set; }
            public bool IsFidelityOn { get; set; }
            public bool IsNightModeOn { get; set; }
            public bool IsPitchOn { get; set; }
            public bool IsSpatialOn { get; set; }
            public bool IsLeftFrontOn { get; set; } = true;
            public bool IsRightFrontOn { get; set; } = true;
            public bool IsLeftSurroundOn { get; set; } = true;
            public bool IsRightSurroundOn { get; set; } = true;
            public bool IsTweeterOn { get; set; } = true;
            public bool IsWooferOn { get; set; } = true;
            public double AmbienceValue { get; set; } = 0.5;
            public double FidelityValue { get; set; } = 0.5;
            public double NightModeValue { get; set; } = 0.5;
            public double PitchValue { get; set; } = 0.5;
            public double SpatialValue { get; set; } = 0.5;
            public double SurroundValue { get; set; } = 0.5;
            public double BassValue { get; set; }
            /// <summary>
            /// 40 is the default that SettingsView's reset button restores.
            /// </summary>
            public double BufferCount { get; set; } = 40;
        }

        /// <summary>
        /// Raises PropertyChanged for SelectAllEqualizers, which EqualizerDropdown.xaml binds to,
        /// for EqualizerSelectedIndex, which MainPage.xaml binds the preset list to, and for
        /// IsEqualizerOn, which MainPage.xaml binds the equalizer switch to and the hotkey flips.
        /// </summary>
        public class EqualizerGroup : ObservableObject
        {
            /// <summary>
            /// Backing fields for the three properties that go through SetProperty. These private
            /// fields are not serialized; the public properties are.
            /// </summary>
            private bool _selectAllEqualizers;
            private int _equalizerSelectedIndex;
            private bool _isEqualizerOn;

            public int EqualizerSelectedIndex
            {
                get => _equalizerSelectedIndex;
                // SetProperty stores the value and raises PropertyChanged only when it differs, so
                // assigning the current index again notifies nobody.
                set => SetProperty(ref _equalizerSelectedIndex, value);
            }
            public bool IsEqualizerOn
            {
                get => _isEqualizerOn;
                set => SetProperty(ref _isEqualizerOn, value);
            }
            /// <summary>
            /// IsAdvanced and SelectedEqualizerName are plain properties: changing them raises no
            /// PropertyChanged, so bound views are not refreshed.
            /// </summary>
            public bool IsAdvanced { get; set; }
            public string SelectedEqualizerName { get; set; } = "";

            public bool SelectAllEqualizers
            {
                get => _selectAllEqualizers;
                set => SetProperty(ref _selectAllEqualizers, value);
            }
        }

        public class MicrosoftStoreGroup
        {
            public string CustomerCollectionID { get; set; } = "";
        }

        public class OfferGroup
        {
            public string CouponCode { get; set; } = "";
            /// <summary>
            /// Seconds until the offer notification is shown.
            /// </summary>
            public double OfferTime { get; set; } = 120;
            /// <summary>
            /// Get-only, so callers add and remove items on this one list, and loading appends the
            /// saved names to it.
            /// </summary>
            public List<string> PreviousCampaigns { get; } = new List<string>();
            public bool ShowDay03 { get; set; } = true;
            public bool ShowDay09 { get; set; } = true;
            public bool ShowDay14 { get; set; } = true;
            public bool ShowDay15 { get; set; } = true;
            public bool ShowDay30 { get; set; } = true;
            public string StoreUrlParams { get; set; } = "";
        }

        public class OnboardingGroup
        {
            public bool CanShowEditEqualizerHint { get; set; } = true;
            public bool CanShowSurroundScreenHint { get; set; } = true;
            public bool CanShowSurroundHint { get; set; } = true;
            public bool CanShowSpeakerTypeHint { get; set; } = true;
        }

        /// <summary>
        /// The values the player and library panel bind to raise PropertyChanged.
        /// </summary>
        public partial class PlayerGroup : ObservableObject
        {
            /// <summary>
            /// [ObservableProperty] makes the generator emit a public IsPlayerPlaying property with
            /// change notification; that generated property, not this field, is what JSON reads and
            /// writes. Members declared with get; set here, such as IsMediaPlaying, notify nobody.
            /// </summary>
            [ObservableProperty] private bool _isPlayerPlaying;
            public bool IsMediaPlaying { get; set; }
            public bool IsPlayPauseButtonEnabled { get; set; } = true;
            [ObservableProperty] private bool _isShuffleOn;
            public double PlayerTime { get; set; }
            /// <summary>
            /// 0.5 is the field's initial value, and the generated PlayerVolume property returns it
            /// until something sets it.
            /// </summary>
            [ObservableProperty] private double _playerVolume = 0.5;
            public int PreviousSongIndex { get; set; }
            /// <summary>
            /// Serialized as the enum's underlying number, because no StringEnumConverter is
            /// applied.
            /// </summary>
            public RepeatMode RepeatMode { get; set; }
        }

        public class PlayerDataGroup
        {
            public string SelectedPlaylistType { get; set; } = "";
            public string SelectedUserPlaylistName { get; set; } = "";
            public string SelectedSongLocation { get; set; } = "";
            public string SelectedSongPlaylistContainer { get; set; } = "";
            public int SelectedSongId { get; set; }
            public string SelectedRadioTitle { get; set; } = "";
            public string SelectedRadioURL { get; set; } = "";
            public string SelectedRadioImageURL { get; set; } = "";
            public string SelectedRadioPermalink { get; set; } = "";
            public string SelectedRadioDescription { get; set; } = "";
        }

        public partial class PlaylistGroup : ObservableObject
        {
            /// <summary>
            /// PlaylistSelectedIndex, NewUserPlaylistIndex, MaxCustomPlaylistSortIndex,
            /// SortPlaylistSelectedIndex and IsPlaylistSelected are plain properties; only the
            /// [ObservableProperty] fields become notifying properties.
            /// </summary>
            public int PlaylistSelectedIndex { get; set; }
            [ObservableProperty] private int _defaultPlaylistOptionsSelectedIndex;
            [ObservableProperty] private int _userPlaylistSelectedIndex;
            public int NewUserPlaylistIndex { get; set; }
            public int MaxCustomPlaylistSortIndex { get; set; }
            [ObservableProperty] private int _countrySelectedIndex;
            [ObservableProperty] private int _moodsSelectedIndex;
            [ObservableProperty] private int _musicGenreSelectedIndex;
            [ObservableProperty] private int _topicSelectedIndex;
            [ObservableProperty] private int _exploreRadiosSelectedIndex;
            [ObservableProperty] private int _searchTypeSelectedIndex;
            public int SortPlaylistSelectedIndex { get; set; }
            public bool IsPlaylistSelected { get; set; }
            [ObservableProperty] private bool _noUpcomingSongs;
        }

        public partial class RadioGroup : ObservableObject
        {
            /// <summary>
            /// Only IsRadioPlaying and RadioOptionsSelectedIndex notify; IsRadioPlayerOpen and
            /// IsRadioSelected change without raising events.
            /// </summary>
            [ObservableProperty] private bool _isRadioPlaying;
            public bool IsRadioPlayerOpen { get; set; }
            public bool IsRadioSelected { get; set; }
            [ObservableProperty] private int _radioOptionsSelectedIndex;
        }

        public class UIGroup
        {
            /// <summary>
            /// The culture name chosen in SettingsView; used when LanguageSelectedIndex is above 0.
            /// </summary>
            public string Language { get; set; } = "";
            public int LanguageSelectedIndex { get; set; }
            /// <summary>
            /// LanguageCode defaults to "en" while Language starts empty, so a fresh file has a
            /// code but no culture name.
            /// </summary>
            public string LanguageCode { get; set; } = "en";
            public double Left { get; set; }
            public double Top { get; set; }
        }

        public class UserInfoGroup
        {
            public string UserId { get; set; } = "";
            public string SessionId { get; set; } = "";
            public string EmailId { get; set; } = "";
            public string RegistrationKey { get; set; } = "";
            public string AppAccessToken { get; set; } = "";
            public string FbAccessToken { get; set; } = "";
            public string UserName { get; set; } = "";
            public bool IsLoggedIn { get; set; }

            /// <summary>
            /// Clears the signed-in user.
            /// </summary>
            public void Reset()
            {
                // The chained assignment sets all seven strings to the empty string, not null. The
                // change stays in memory until Save runs.
                UserId = SessionId = EmailId = RegistrationKey = AppAccessToken = FbAccessToken = UserName = "";
                IsLoggedIn = false;
            }
        }

        /// <summary>
        /// System and driver details read through WMI, which only Windows has.
        /// </summary>
        public class WMIPropertiesGroup
        {
            public string SystemModel { get; set; } = "";
            public string OSName { get; set; } = "";
            public string OSVersion { get; set; } = "";
            /// <summary>
            /// The installed Boom Audio driver's version; 0.0.0.0 when none is installed.
            /// </summary>
            [JsonConverter(typeof(VersionConverter))]
            public Version DriverVersion { get; set; } = new Version(0, 0, 0, 0);

            public void UpdateSystemInfo()
            {
                // On other platforms the method returns before touching WMI, so the three strings
                // and DriverVersion keep their loaded or default values; the check also marks the
                // System.Management calls below as Windows-only for the platform analyzer.
                if (!OperatingSystem.IsWindows())
                    return;
                // Query yields null when WMI returns no row or the property is null, and ?? ""
                // keeps each string non-null.
                SystemModel = Query("SELECT Model FROM Win32_ComputerSystem", "Model") ?? "";
                OSName = Query("SELECT Caption FROM Win32_OperatingSystem", "Caption") ?? "";
                OSVersion = Query("SELECT Version FROM Win32_OperatingSystem", "Version") ?? "";
                // Refreshing system info therefore also refreshes the driver version.
                UpdateDriverVersion();
            }

            public void UpdateDriverVersion()
            {
                if (!OperatingSystem.IsWindows())
                    return;
                // The LIKE pattern matches any signed driver whose device name contains the quoted
                // text; when several match, Query takes whichever one WMI lists first.
                string version = Query("SELECT DriverVersion FROM Win32_PnPSignedDriver WHERE DeviceName LIKE '%Boom Audio%'", "DriverVersion");
                // TryParse fails on null or malformed text, so no match, a null property or an
                // unparsable string all give 0.0.0.0. For example, "10.0.19041.1" parses into four
                // parts, and "1.2" parses with Build and Revision of -1.
                DriverVersion = Version.TryParse(version, out Version parsed) ? parsed : new Version(0, 0, 0, 0);
            }

            /// <summary>
            /// Returns the named property of the first result as a string, or null when there are
            /// no results.
            /// </summary>
            private static string Query(string query, string property)
            {
                using (var searcher = new ManagementObjectSearcher(query))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    // Returning from inside the foreach still disposes the enumerator, and the
                    // using blocks dispose the collection and the searcher.
                    foreach (ManagementBaseObject result in results)
                    {
                        return result[property]?.ToString();
                    }
                }
                return null;
            }
        }

        internal class PersistentGroup
        {
            /// <summary>
            /// Starts true for a fresh file; it is read and written through
            /// PersistentSettings.User.
            /// </summary>
            public bool IsFirstLaunch { get; set; } = true;
            /// <summary>
            /// DateTime.Now is taken when the instance is constructed. A settings file without
            /// InstallDate therefore gets the load time, which becomes fixed once Save writes it; a
            /// file that has the key keeps its stored date.
            /// </summary>
            public DateTime InstallDate { get; set; } = DateTime.Now;
        }
    }
}

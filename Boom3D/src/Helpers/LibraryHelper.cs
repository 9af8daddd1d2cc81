/*
 * Static helpers for the desktop UI: time conversion, device identity, a mask geometry built from
 * level values, launching URLs, volume glyph choice, connectivity checks with a dialog, input
 * validation, Base64 text, image resizing and JPEG encoding, and reading audio file metadata into
 * playlist entries. Two services are resolved once when the class is first used and are read only
 * by the device-info property. GetAudioFileInfo calls GetThumbnailBytesAsync, which calls
 * ReadFully, and it reports failures through an exception code on the returned model instead of
 * throwing. IsInternetAvailablePrompt combines the connectivity check with the modal
 * InternetUnavailable dialog.
 */
using Boom3D.Dialogs;
using Boom3D.PlaylistApp;
using Foundation.Core;
using Loc;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Windows.Foundation;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using FileInfo = System.IO.FileInfo;
using FileMode = System.IO.FileMode;
using Files = System.WindowsRuntimeSystemExtensions;
using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace Boom3D.Helpers
{
    /// <summary>
    /// Holds no per-call state; apart from the two service references, every member works only on
    /// its arguments, the persistent settings or the platform.
    /// </summary>
    public static class LibraryHelper
    {
        /// <summary>
        /// Assigned only in the static constructor, so each holds whatever the service provider
        /// returned the first time any member of this class was touched.
        /// </summary>
        private static IStore store;
        private static Settings settings;

        /// <summary>
        /// Runs before the first access to any member, including pure helpers such as Base64Encode,
        /// so both services must already be registered by then.
        /// </summary>
        static LibraryHelper()
        {
            store = ServiceProvider.Get<IStore>();
            settings = ServiceProvider.Get<Settings>();
        }

        /// <summary>
        /// Builds one line of label/value pairs (app version, user id, trial days, purchase flag,
        /// vendor, device model, OS name and version, language, device id, driver version), then
        /// Base64-encodes its UTF-8 bytes; it is recomputed on every read.
        /// </summary>
        public static string Base64DeviceInfo
        {
            get
            {
                var text = $"App Version : {App.StrAppVersion} Userid : {settings.UserInfo.UserId} Trial Days : {store.License.TrialDays} Purchased : {store.License.IsPurchased} Reseller : {settings.Vendor} Device Model : {settings.WMIProperties.SystemModel} OS Name : {settings.WMIProperties.OSName} OS Version : {settings.WMIProperties.OSVersion} Device Language :{App.SystemLanguageCode} Countly Id : {settings.DeviceID} Driver Version : {settings.WMIProperties.DriverVersion}";
                return Base64Encode(text);
            }
        }

        /// <summary>
        /// Converts seconds since the Unix epoch to a DateTime with the UTC clock time and Kind
        /// Unspecified; any failure yields the current local time instead of an exception.
        /// </summary>
        public static DateTime FromUnixTime(double unixTimeStamp)
        {
            try
            {
                // The cast truncates toward zero, so 90.7 becomes 90 seconds; values outside the
                // range DateTimeOffset supports throw here and land in the catch.
                var timeData = DateTimeOffset.FromUnixTimeSeconds((long)unixTimeStamp);
                return timeData.DateTime;
            }
            catch (Exception ex)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// DateTimeOffset takes the local offset for Local and Unspecified kinds and a zero offset
        /// for Utc, so an Unspecified value is read as local time before the seconds are counted.
        /// </summary>
        public static long DateTimeToUnixTime(DateTime dateTime)
        {
            DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime);
            return dateTimeOffset.ToUnixTimeSeconds();
        }

        /// <summary>
        /// The persisted id wins; only when it is null or empty is a new one derived from a network
        /// card, and in both cases the runtime settings copy is brought in line before returning.
        /// </summary>
        public static string GetDeviceID()
        {
            if (string.IsNullOrEmpty(PersistentSettings.User.DeviceId))
            {
                // Writes the same value to both stores at once; if GetMacAddress finds no card it
                // is null, and the next call will try again.
                PersistentSettings.User.DeviceId = Settings.Default.DeviceID = GetMacAddress();
            }
            // Also runs when the id already existed, so the in-memory settings always match the
            // persisted id after this method.
            Settings.Default.DeviceID = PersistentSettings.User.DeviceId;
            return PersistentSettings.User.DeviceId;
        }

        /// <summary>
        /// Chooses the address of the fastest interface whose physical address, printed as hex
        /// without separators, has at least twelve characters; a six-byte address gives exactly
        /// twelve.
        /// </summary>
        public static string GetMacAddress()
        {
            string mac = null;
            long max_speed = -1;
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string tmp_mac = nic.GetPhysicalAddress().ToString();
                    // Strict greater-than keeps the first interface when speeds tie, and starting
                    // at -1 lets an interface reporting speed 0 still qualify.
                    if (nic.Speed > max_speed && !string.IsNullOrEmpty(tmp_mac) && tmp_mac.Length >= 12)
                    {
                        mac = tmp_mac;
                        max_speed = nic.Speed;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Null when no interface qualifies; an exception part way through the loop still
            // returns the best address found before it.
            return mac;
        }

        /// <summary>
        /// Returns a path made of cubic Bezier segments whose x coordinates are fixed and whose y
        /// coordinates come from the arguments; omitted arguments default to 0.
        /// </summary>
        public static Geometry CreateandGetMask(bool IsAdvanced, double v1 = 0, double v2 = 0, double v3 = 0, double v4 = 0, double v5 = 0, double v6 = 0, double v7 = 0, double v8 = 0, double v9 = 0, double v10 = 0, double v11 = 0, double v12 = 0, double v13 = 0,
           double v14 = 0, double v15 = 0, double v16 = 0, double v17 = 0, double v18 = 0, double v19 = 0, double v20 = 0, double v21 = 0, double v22 = 0, double v23 = 0, double v24 = 0, double v25 = 0, double v26 = 0, double v27 = 0, double v28 = 0, double v29 = 0,
           double v30 = 0, double v31 = 0)
        {
            // Invariant culture keeps '.' as the decimal mark; under a culture that prints 1.5 as
            // "1,5" the comma would split one coordinate into two and break Geometry.Parse.
            string cV1 = v1.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV2 = v2.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV3 = v3.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV4 = v4.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV5 = v5.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV6 = v6.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV7 = v7.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV8 = v8.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV9 = v9.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV10 = v10.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV11 = v11.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV12 = v12.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV13 = v13.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV14 = v14.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV15 = v15.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV16 = v16.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV17 = v17.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV18 = v18.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV19 = v19.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV20 = v20.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV21 = v21.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV22 = v22.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV23 = v23.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV24 = v24.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV25 = v25.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV26 = v26.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV27 = v27.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV28 = v28.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV29 = v29.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV30 = v30.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string cV31 = v31.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // The advanced path uses all 31 values, each as the y of three consecutive points; the
            // simple path reads only every third value (v3, v6 through v30), so the others have no
            // effect there.
            if (IsAdvanced)
            {
                return Geometry.Parse("M100,-12 C100,-10 100,0 100,0 100,0 -10,0 -10,0 -10,0 -9.792951," + GetCheckedValue(cV1) + " -9.792951," + GetCheckedValue(cV1) + " -8.7671178," + GetCheckedValue(cV1) + " -7.1013154," + GetCheckedValue(cV2) + " -6.1172367," + GetCheckedValue(cV2) + " -5.0872939," + GetCheckedValue(cV2) + " -3.4497874," + GetCheckedValue(cV3) + " -2.4215236," + GetCheckedValue(cV3) + " -1.40747," + GetCheckedValue(cV3) + " 0.21127605," + GetCheckedValue(cV4) + " 1.1996004," + GetCheckedValue(cV4) + " 2.1782566," + GetCheckedValue(cV4) + " 3.8935205," + GetCheckedValue(cV5) + " 4.8389272," + GetCheckedValue(cV5) + " 5.8251251," + GetCheckedValue(cV5) + " 7.5568069," + GetCheckedValue(cV6) + " 8.5097382," + GetCheckedValue(cV6) + " 9.4861262," + GetCheckedValue(cV6) + " 11.231929," + GetCheckedValue(cV7) + " 12.208828," + GetCheckedValue(cV7) + " 13.151833," + GetCheckedValue(cV7) + " 14.855281," + GetCheckedValue(cV8) + " 15.829198," + GetCheckedValue(cV8) + " 16.81754," + GetCheckedValue(cV8) + " 18.488048," + GetCheckedValue(cV9) + " 19.51058," + GetCheckedValue(cV9) + " 20.520892," + GetCheckedValue(cV9) + " 22.167872," + GetCheckedValue(cV10) + " 23.152889," + GetCheckedValue(cV10) + " 24.120718," + GetCheckedValue(cV10) + " 26.542898," + GetCheckedValue(cV11) + " 26.799169," + GetCheckedValue(cV11) + " 27.13374," + GetCheckedValue(cV11) + " 29.485136," + GetCheckedValue(cV12) + " 30.472901," + GetCheckedValue(cV12) + " 31.447428," + GetCheckedValue(cV12) + " 33.077943," + GetCheckedValue(cV13) + " 34.175272," + GetCheckedValue(cV13) + " 35.223718," + GetCheckedValue(cV13) + " 36.797761," + GetCheckedValue(cV14) + " 37.790527," + GetCheckedValue(cV14) + " 38.77416," + GetCheckedValue(cV14) + " 40.439939," + GetCheckedValue(cV15) + " 41.468032," + GetCheckedValue(cV15) + " 42.444549," + GetCheckedValue(cV15) + " 44.096235," + GetCheckedValue(cV16) + " 45.120517," + GetCheckedValue(cV16) + " 46.114962," + GetCheckedValue(cV16) + " 47.790176," + GetCheckedValue(cV17) + " 48.750401," + GetCheckedValue(cV17) + " 49.752435," + GetCheckedValue(cV17) + " 51.427649," + GetCheckedValue(cV18) + " 52.422542," + GetCheckedValue(cV18) + " 53.42285," + GetCheckedValue(cV18) + " 55.083941," + GetCheckedValue(cV19) + " 56.075164," + GetCheckedValue(cV19) + " 57.083849," + GetCheckedValue(cV19) + " 58.759064," + GetCheckedValue(cV20) + " 59.763259," + GetCheckedValue(cV20) + " 60.721322," + GetCheckedValue(cV20) + " 62.420064," + GetCheckedValue(cV21) + " 63.403134," + GetCheckedValue(cV21) + " 64.410557," + GetCheckedValue(cV21) + " 66.071654," + GetCheckedValue(cV22) + " 67.068663," + GetCheckedValue(cV22) + " 68.057441," + GetCheckedValue(cV22) + " 69.727945," + GetCheckedValue(cV23) + " 70.711462," + GetCheckedValue(cV23) + " 71.723148," + GetCheckedValue(cV23) + " 73.384245," + GetCheckedValue(cV24) + " 74.360607," + GetCheckedValue(cV24) + " 75.379444," + GetCheckedValue(cV24) + " 76.885254," + GetCheckedValue(cV25) + " 77.89231," + GetCheckedValue(cV25) + " 78.899275," + GetCheckedValue(cV25) + " 80.668602," + GetCheckedValue(cV26) + " 81.720291," + GetCheckedValue(cV26) + " 82.72026," + GetCheckedValue(cV26) + " 84.35313," + GetCheckedValue(cV27) + " 85.388764," + GetCheckedValue(cV27) + " 86.371859," + GetCheckedValue(cV27) + " 88.02825," + GetCheckedValue(cV28) + " 89.017592," + GetCheckedValue(cV28) + " 90.098739," + GetCheckedValue(cV28) + " 91.675134," + GetCheckedValue(cV29) + " 92.680123," + GetCheckedValue(cV29) + " 93.675049," + GetCheckedValue(cV29) + " 95.322019," + GetCheckedValue(cV30) + " 96.347298," + GetCheckedValue(cV30) + " 97.373689," + GetCheckedValue(cV30) + " 99.877084," + GetCheckedValue(cV31) + " 99.990284," + GetCheckedValue(cV31) + " 100.06064," + GetCheckedValue(cV31) + " 100,12 100,12");
            }
            else
                return Geometry.Parse("M100,-12 C100,-10 100,0 100,0 100,0 -10,0 -10,0 -10,0 -10," + GetCheckedValue(cV3) + " -10," + GetCheckedValue(cV3) + " -7," + GetCheckedValue(cV3) + " -1," + GetCheckedValue(cV6) + " 2.4324826," + GetCheckedValue(cV6) + " 5," + GetCheckedValue(cV6) + " 11," + GetCheckedValue(cV9) + " 14.596316," + GetCheckedValue(cV9) + " 16," + GetCheckedValue(cV9) + " 23," + GetCheckedValue(cV12) + " 26.799169," + GetCheckedValue(cV12) + " 29," + GetCheckedValue(cV12) + " 35," + GetCheckedValue(cV15) + " 39.004587," + GetCheckedValue(cV15) + " 41," + GetCheckedValue(cV15) + " 47," + GetCheckedValue(cV18) + " 51.206754," + GetCheckedValue(cV18) + " 53," + GetCheckedValue(cV18) + " 59," + GetCheckedValue(cV21) + " 63.381909," + GetCheckedValue(cV21) + " 65," + GetCheckedValue(cV21) + " 71," + GetCheckedValue(cV24) + " 75.6029," + GetCheckedValue(cV24) + " 77," + GetCheckedValue(cV24) + " 83," + GetCheckedValue(cV27) + " 87.775299," + GetCheckedValue(cV27) + " 89," + GetCheckedValue(cV27) + " 95," + GetCheckedValue(cV30) + " 99.990284," + GetCheckedValue(cV30) + " 99.990284," + GetCheckedValue(cV30) + " 100,12 100,12");
        }

        /// <summary>
        /// Substitutes "0" for a null, empty or whitespace string so the path text always has a
        /// number at that position.
        /// </summary>
        private static string GetCheckedValue(string s1)
        {
            return string.IsNullOrEmpty(s1) || string.IsNullOrWhiteSpace(s1) ? "0" : s1;
        }

        /// <summary>
        /// Starts the async launch without awaiting it and returns at once; failures are handled
        /// and reported inside StartDefaultBrowserAsync, not here.
        /// </summary>
        public static void StartDefaultBrowser(string url)
        {
            StartDefaultBrowserAsync(url);
        }

        /// <summary>
        /// Any exception from starting the process is caught and turned into a modal error dialog,
        /// so callers never see it.
        /// </summary>
        public static async Task StartDefaultBrowserAsync(string url)
        {
            try
            {
                await RunProcessAsync(url);
            }
            catch (Exception ex)
            {
                // Because the await resumes on the captured context, the dialog is created on the
                // caller's context, normally the UI thread when called from UI code.
                DialogBox db = new DialogBox(LocStrings.BrowserErrorMessage, DialogBoxButtons.Primary, LocStrings.OopsText, LocStrings.OkGotItText, null, null);
                db.ShowDialog();
            }
        }

        /// <summary>
        /// The Uri constructor throws for text that is not an absolute URI, and that exception
        /// reaches the caller through the returned task.
        /// </summary>
        public static async Task<bool> LaunchUri(string fileName)
        {
            return await Windows.System.Launcher.LaunchUriAsync(new Uri(fileName));
        }

        /// <summary>
        /// Shell execution with the "open" verb lets a URL or document go to its default handler;
        /// Task.Run keeps the start call off the calling thread.
        /// </summary>
        private static async Task RunProcessAsync(string fileName)
        {
            await Task.Run(() =>
            {
                Process process = new System.Diagnostics.Process()
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = fileName,
                        UseShellExecute = true,
                        Verb = "open"
                    }
                };
                process.Start();
            });
        }

        /// <summary>
        /// Picks one of five single-character strings by range: above 0 up to 33, above 33 up to
        /// 66, above 66 up to 100, exactly 0, and everything else (negative, above 100, NaN); for
        /// example 50 falls in the second range.
        /// </summary>
        public static string GetVolumeImageByValue(double newValue)
        {
            string speakerImage = "";

            if (newValue > 0 && newValue <= 33)
                speakerImage = "\ue993";
            else if (newValue > 33 && newValue <= 66)
                speakerImage = "\ue994";
            else if (newValue > 66 && newValue <= 100)
                speakerImage = "\ue995";
            else if (newValue == 0)
                speakerImage = "\ue992";
            else
                speakerImage = "\ue198";
            return speakerImage;
        }

        public static ImageSource GetImage(string uri)
        {
            return new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Returns only the boolean result of the native call; the flags it writes to Desc are
        /// discarded.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            int Desc;
            return NativeMethods.InternetGetConnectedState(out Desc, 0);
        }

        /// <summary>
        /// When offline, shows the blocking dialog first and returns false only after the user
        /// closes it.
        /// </summary>
        public static bool IsInternetAvailablePrompt()
        {
            if (!IsInternetAvailable())
            {
                InternetUnavailable();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks length only: true when the text contains at least eight characters in a row
        /// without a line break, so "abcdefgh" passes and "abc" fails.
        /// </summary>
        public static bool ValidatePassword(string password)
        {
            var regexMinLength = new Regex(".{8,}");

            return regexMinLength.IsMatch(password);
        }

        /// <summary>
        /// Null or empty input returns false before any regex work.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            Regex regex = new Regex(@"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");

            return regex.IsMatch(email);
        }

        /// <summary>
        /// Requires the list box template to be applied and to contain an element named "Bd"; if
        /// that is not a Border the cast yields null and the member access throws, and a
        /// non-ScrollViewer child gives null.
        /// </summary>
        public static ScrollViewer GetScroll(ListBox listBox)
        {
            return (listBox.Template.FindName("Bd", listBox) as Border).Child as ScrollViewer;
        }

        /// <summary>
        /// Encodes the UTF-8 bytes, so "Hi" (0x48 0x69) becomes "SGk=".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Extension form giving the same result as Base64Encode.
        /// </summary>
        public static string ToBase64(this string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Extension form of Base64Decode; text that is not valid Base64 throws FormatException.
        /// </summary>
        public static string FromBase64(this string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Decodes any image format the drawing library reads and always returns JPEG bytes, scaled
        /// to the given width.
        /// </summary>
        public static byte[] Resize(byte[] data, int width)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                // Keeps the aspect ratio with integer division that truncates: an 800x600 image at
                // width 200 gives 200 * 600 / 800 = 150.
                int height = width * img.Height / img.Width;
                Image thumb = img.GetThumbnailImage(width, height, null, IntPtr.Zero);
                using (var bitmapStream = new MemoryStream())
                {
                    thumb.Save(bitmapStream, ImageFormat.Jpeg);
                    return bitmapStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Modal: blocks the caller until the user dismisses the dialog.
        /// </summary>
        internal static void InternetUnavailable()
        {
            DialogBox db = new DialogBox(LocStrings.InternetNAMessageText, DialogBoxButtons.Primary, LocStrings.InternetNATitleText, LocStrings.OkGotItText, null, null);
            db.ShowDialog();
        }

        /// <summary>
        /// Never throws for file problems: the result carries an exception code, and on success the
        /// code is left at the model's default.
        /// </summary>
        internal static async Task<PlaylistModel> GetAudioFileInfo(string file)
        {
            var fileName = Uri.UnescapeDataString(file); // providing "%XX" HEX escape. space = %20, '#'=%23 and etc
            // Starts as an empty model so any failure before metadata is read still returns an
            // object with only the exception code set.
            PlaylistModel playlistModel = new PlaylistModel();
            try
            {
                var storeFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(fileName);
                if (file != null)
                {
                    var musicProperties = await storeFile.Properties.GetMusicPropertiesAsync();
                    var duration = musicProperties.Duration;

                    // Title falls back to the file name including its extension, and Artist to the
                    // localized unknown-artist text; Time is the TimeSpan text, such as 00:03:25.
                    PlaylistModel fileModel = new PlaylistModel
                    {
                        Title = string.IsNullOrEmpty(musicProperties.Title) ? new FileInfo(fileName).Name : musicProperties.Title,
                        Artist = string.IsNullOrEmpty(musicProperties.Artist) ? LocStrings.UnknownArtistText : musicProperties.Artist,
                        Album = musicProperties.Album,
                        Year = musicProperties.Year.ToString(),
                        Time = duration.ToString(),
                        Comments = "",
                        AddedTime = DateTime.Now,
                        LastPlayedTime = new DateTime(),
                        Source = fileName,
                        AlbumArt = await LibraryHelper.GetThumbnailBytesAsync(storeFile),
                        CurrentlyPlaying = false,
                        PlayCount = 0,
                        PlaylistContainer = ""
                    };
                    // Assigned before the duration check so a zero-length file is returned with
                    // its metadata as well as the corrupt-file code; if the thumbnail read above
                    // throws, this line is skipped and the empty model gets the general code.
                    playlistModel = fileModel;

                    // Zero total seconds is treated as unreadable audio and signalled through the
                    // local exception type caught below.
                    if (duration.TotalSeconds == 0)
                    {
                        throw new CorruptFileException();
                    }
                    storeFile = null;
                }

            }
            catch (FileNotFoundException)
            {
                // This handler must stay ahead of the IOException one, since FileNotFoundException
                // derives from IOException and would otherwise be reported with the broader code.
                playlistModel.Exception = ExceptionCode.FileNotFoundException;
            }
            catch (IOException)
            {
                playlistModel.Exception = ExceptionCode.IOException;
            }
            catch (CorruptFileException)
            {
                playlistModel.Exception = ExceptionCode.CorruptFileException;
            }
            catch (Exception)
            {
                playlistModel.Exception = ExceptionCode.Exception;
            }

            return playlistModel;

        }

        /// <summary>
        /// Requests the music-view thumbnail and copies its whole stream into a byte array for
        /// storage in the model.
        /// </summary>
        public static async Task<byte[]> GetThumbnailBytesAsync(Windows.Storage.StorageFile file)
        {
            Windows.Storage.FileProperties.StorageItemThumbnail thumbnail = await file.GetThumbnailAsync(Windows.Storage.FileProperties.ThumbnailMode.MusicView);
            // The thumbnail object itself is a random-access stream, so it can be wrapped as a
            // .NET stream without another copy step.
            Windows.Storage.Streams.IRandomAccessStream randomAccessStream = thumbnail;

            return ReadFully(randomAccessStream.AsStream());
        }

        /// <summary>
        /// Copies from the stream's current position to its end; the input stream is neither
        /// rewound nor closed.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Encodes the bitmap as a single JPEG frame in memory and returns the bytes once the
        /// memory stream is closed.
        /// </summary>
        public static byte[] getJPGFromImageControl(BitmapImage bitmapImage)
        {
            byte[] data;

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);

                data = ms.ToArray();
            }

            return data;
        }
    }

    /// <summary>
    /// Carries no data; GetAudioFileInfo throws and catches it to mark zero-duration files.
    /// </summary>
    public class CorruptFileException : Exception
    {
        public CorruptFileException()
        {
        }
    }
}

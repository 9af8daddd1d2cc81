/*
 * Short-lived overlay confirming a hotkey. For an id it picks an icon and hint text, fades in when
 * loaded, and after one timer interval fades out and closes. The constructor returns early, before
 * InitializeComponent and without showing anything, when visual feedback is off or the license has
 * expired. Icons are looked up by file name under the hotkey icon assets, with names built from
 * the setting or preset name and the on state.
 */
using Boom3D.Controls;
using Boom3D.Data;
using Foundation.Core;
using Loc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for HotkeyIndicator.xaml
    /// </summary>
    public partial class HotkeyIndicator : Window
    {
        readonly LicenseInfo _licenseInfo;
        readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Used both as the display time before fading out and as the duration of each fade, in
        /// seconds.
        /// </summary>
        double _animationSeconds = 1;

        public HotkeyIndicator(int id)
        {
            DataContext = new ViewModelBase();
            _licenseInfo = ServiceProvider.Get<IStore>().License;
            // Returning here leaves an uninitialized window that is never shown.
            if (!Settings.Default.IsVisualFeedbackOn || _licenseInfo.IsExpired)
                return;

            this.InitializeComponent();
            Loaded += HotkeyIndicator_Loaded;

            timer.Interval = TimeSpan.FromSeconds(_animationSeconds);
            timer.Tick += Timer_Tick;
            // The image is chosen before the window shows, since GetImageById also sets HintText.
            HotkeyImage.Source = GetImageById(id);
            timer.Start();
            this.Show();
        }

        /// <summary>
        /// Stopping the timer means it ticks only once. The fixed 1000 ms wait lets the one-second
        /// fade finish before Close.
        /// </summary>
        async void AnimateOut()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.AddFadeOut(_animationSeconds);
            storyboard.Begin(this);
            timer.Stop();
            await Task.Delay(1000);
            this.Close();
        }

        void HotkeyIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapsing first keeps the window from appearing at full opacity before the fade-in
            // begins.
            Visibility = Visibility.Collapsed;
            AnimateIn();
        }

        void AnimateIn()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.AddFadeIn(_animationSeconds);
            storyboard.Begin(this);
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Ids 9001, 9002 and 9003 toggle Boom, 3D surround and the equalizer. Any other id is the
        /// preset's position in the drop-down, see IsBuiltInPreset.
        /// </summary>
        ImageSource GetImageById(int id)
        {
            BitmapImage image = null;
            if (id == 9001)
            {
                if (Settings.Default.IsBoomAudioOn)
                {
                    image = GetImage("boom_on");
                    HintText.Text = "Boom " + LocStrings.OnText;
                }
                else
                {
                    image = GetImage("boom_off");
                    HintText.Text = "Boom " + LocStrings.OffText;
                }
            }
            else if (id == 9002)
            {
                if (Settings.Default.Effects.Is3DSurroundOn)
                {
                    image = GetImage("3D_Surround_on");
                    HintText.Text = LocStrings.SurroundButtonText + " " + LocStrings.OnText;
                }
                else
                {
                    image = GetImage("3D_Surround_off");
                    HintText.Text = LocStrings.SurroundButtonText + " " + LocStrings.OffText;
                }
            }
            else if (id == 9003)
            {
                // Windows and the built-in presets have their own icons; the user's presets share
                // the custom icon.
                if (IsBuiltInPreset(Settings.Default.Equalizer.EqualizerSelectedIndex))
                    image = GetImage($"{Settings.Default.Equalizer.SelectedEqualizerName}_{Settings.Default.Equalizer.IsEqualizerOn.ToString().ToLower()}");
                else
                    image = GetImage($"custom_preset_{Settings.Default.Equalizer.IsEqualizerOn.ToString().ToLower()}");
                if (Settings.Default.Equalizer.IsEqualizerOn)
                    HintText.Text = "Equalizer " + LocStrings.OnText;
                else
                    HintText.Text = "Equalizer " + LocStrings.OffText;
            }
            else if (IsBuiltInPreset(id))
            {
                // File names follow name_state with the bool lowercased: a selected preset named X
                // that is on loads /Assets/HotkeyIcons/X_true.png.
                image = GetImage(GenerateDefaultImageName());
                HintText.Text = Settings.Default.Equalizer.SelectedEqualizerName;
            }
            else
            {
                image = GetImage(GenerateCustomImageName());
                HintText.Text = Settings.Default.Equalizer.SelectedEqualizerName;
            }
            return image;
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            AnimateOut();
        }

        /// <summary>
        /// The URI is relative and is resolved against the application's resources when the image
        /// loads.
        /// </summary>
        private static BitmapImage GetImage(string title)
        {
            return new BitmapImage(new Uri($"/Assets/HotkeyIcons/{title}.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The drop-down (DropDownItemsViewModel) lists the user's presets from the Equalizer table
        /// first, then Windows and the built-in presets, so every position from the number of user
        /// presets on is one of the latter.
        /// </summary>
        private static bool IsBuiltInPreset(int index)
        {
            // Runs a database query on every call. With 3 user presets, indices 0 to 2 are user
            // presets and 3 and above are built-in. If the query returns null, the count is 0 and
            // every index counts as built-in.
            return index >= (DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer")?.Count ?? 0);
        }

        private static string GenerateCustomImageName()
        {
            // Builds the same name as the 9003 branch does for user presets, for example
            // custom_preset_false when the equalizer is off.
            return $"custom_preset_{Settings.Default.Equalizer.IsEqualizerOn.ToString().ToLower()}";
        }

        private static string GenerateDefaultImageName()
        {
            return $"{Settings.Default.Equalizer.SelectedEqualizerName}_{Settings.Default.Equalizer.IsEqualizerOn.ToString().ToLower()}";
        }
    }
}

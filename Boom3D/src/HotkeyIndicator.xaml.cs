/*
 * Shows a small popup for a moment after a hotkey is pressed, with an icon and a caption that show
 * the state the hotkey has just set. The constructor chooses the content through GetImageById and
 * starts a DispatcherTimer that closes the window after 0.7 seconds. If visual feedback is turned
 * off or the view model reports IsExpired, the constructor returns before InitializeComponent, so
 * the window is never built or shown.
 */
using Boom3D.Core.Properties;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Boom3D
{
    ///<summary>
    /// Interaction logic for HotkeyIndicator.xaml
    ///</summary>
    public partial class HotkeyIndicator : Window
    {
        /// <summary>
        /// One-shot timer: it fires once and Timer_Tick then stops it and closes the window.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        public HotkeyIndicator(int id)
        {
            DataContext = new ViewModelBase();
            if (!Settings.Default.IsVisualFeedbackEnabled || (DataContext as ViewModelBase).IsExpired)
                return;
            InitializeComponent();

            timer.Interval = TimeSpan.FromSeconds(0.7);
            timer.Tick += Timer_Tick;

            // GetImageById also writes HintText, so it has to run after InitializeComponent has
            // created that element.
            HotkeyImage.Source = GetImageById(id);

            timer.Start();
            this.Show();
        }

        /// <summary>
        /// Builds the icon name from the current settings rather than from the hotkey alone. For
        /// example, with the equalizer off, a custom preset gives custom_preset_false, because the
        /// bool is turned into text and lower-cased.
        /// </summary>
        private ImageSource GetImageById(int id)
        {
            BitmapImage bitmapImage = null;
            switch (id)
            {
                case (int)HotKeys.Boom_Enhancer_On:
                    HintText.Text = $"Boom {(Settings.Default.IsBoomAudioOn ? BoomResources.OnText : BoomResources.OffText)}";
                    bitmapImage = GetImage(Settings.Default.IsBoomAudioOn ? "boom_on" : "boom_off");
                    break;
                case (int)HotKeys.Surround_Speaker_On:
                    HintText.Text = $"{BoomResources.SurroundButtonText} {(Settings.Default.Is3DSurroundOn ? BoomResources.OnText : BoomResources.OffText)}";
                    bitmapImage = GetImage($"3D_Surround_{(Settings.Default.Is3DSurroundOn ? "on" : "off")}");
                    break;
                case (int)HotKeys.Equalizer_On:
                    // Indexes below 24 are named presets that have their own icons; any higher
                    // index is a custom preset and gets the generic custom icon.
                    if(Settings.Default.EqualizerSelectedIndex < 24)
                        bitmapImage = GetImage($"{Settings.Default.SelectedEqualizerName}_{Settings.Default.IsEqualizerOn.ToString().ToLower()}");
                    else
                        bitmapImage = GetImage($"custom_preset_{Settings.Default.IsEqualizerOn.ToString().ToLower()}");

                    HintText.Text = Settings.Default.IsEqualizerOn ? $"Equalizer {BoomResources.OnText}" : $"Equalizer {BoomResources.OffText}";
                    break;
                case (int)HotKeys.Equalizer_1 :
                case (int)HotKeys.Equalizer_2 :
                case (int)HotKeys.Equalizer_3 :
                case (int)HotKeys.Equalizer_4 :
                case (int)HotKeys.Equalizer_5 :
                case (int)HotKeys.Equalizer_6 :
                case (int)HotKeys.Equalizer_7 :
                case (int)HotKeys.Equalizer_8 :
                case (int)HotKeys.Equalizer_9 :
                case (int)HotKeys.Equalizer_10 :
                case (int)HotKeys.Equalizer_11 :
                case (int)HotKeys.Equalizer_12 :
                case (int)HotKeys.Equalizer_13 :
                case (int)HotKeys.Equalizer_14 :
                case (int)HotKeys.Equalizer_15 :
                case (int)HotKeys.Equalizer_16 :
                case (int)HotKeys.Equalizer_17 :
                case (int)HotKeys.Equalizer_18 :
                case (int)HotKeys.Equalizer_19 :
                case (int)HotKeys.Equalizer_20 :
                case (int)HotKeys.Equalizer_21 :
                case (int)HotKeys.Equalizer_22 :
                case (int)HotKeys.Equalizer_23 :
                    bitmapImage = GetImage($"{Settings.Default.SelectedEqualizerName}_{Settings.Default.IsEqualizerOn.ToString().ToLower()}");
                    HintText.Text = $"{Settings.Default.SelectedEqualizerName}";
                    break;
                // Any ID not matched above is treated as a custom equalizer preset.
                default:
                    bitmapImage = GetImage($"custom_preset_{Settings.Default.IsEqualizerOn.ToString().ToLower()}");
                    HintText.Text = Settings.Default.SelectedEqualizerName;
                    break;
            }

            return bitmapImage;
        }

        /// <summary>
        /// Resolves a relative URI under /Assets/HotkeyIcons, so every name passed in needs a
        /// matching PNG in that folder.
        /// </summary>
        private static BitmapImage GetImage(string title)
        {
            return new BitmapImage(new Uri($"/Assets/HotkeyIcons/{title}.png", UriKind.RelativeOrAbsolute));
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping before Close keeps the timer from firing again on a window that is already
            // closed.
            timer.Stop();
            Close();
        }
    }
}

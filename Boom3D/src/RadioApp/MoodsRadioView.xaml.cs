/*
 * Code-behind for a page that rebuilds mood radio data whenever it is loaded. Init empties the
 * moods view model's mood and radio collections, raises its progress flag and awaits
 * PopulateContainer with the Popular category. The saved mood selection index is read before the
 * call and written back afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for MoodsRadioView.xaml
    /// </summary>
    public partial class MoodsRadioView : Page
    {
        public static MoodsRadioView Instance = null;

        public MoodsRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void Init ()
        {
            int temp = Foundation.Core.Settings.Default.Playlist.MoodsSelectedIndex;

            MoodsRadioViewModel.Instance.MoodsCollection.Clear();
            MoodsRadioViewModel.Instance.MoodRadios.Clear();
            MoodsRadioViewModel.Instance.IsRadioProgressVisible = true;
            await MoodsRadioViewModel.Instance.PopulateContainer(RadioCategory.Popular);
            // Writing back the saved value cancels any change the population made to the setting
            // in the meantime. A saved -1 is then replaced by 0.
            Foundation.Core.Settings.Default.Playlist.MoodsSelectedIndex = temp;

            if (Foundation.Core.Settings.Default.Playlist.MoodsSelectedIndex == -1)
            {
                Foundation.Core.Settings.Default.Playlist.MoodsSelectedIndex = 0;
            }
        }

        private void MoodsRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}

/*
 * Code-behind for a page that reloads country radio data on every Loaded event. Init clears the
 * country view model's two collections, turns on its progress flag and awaits PopulateContainer
 * for the Popular category. The stored country selection index is captured first and restored once
 * population finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for CountryRadioView.xaml
    /// </summary>
    public partial class CountryRadioView : Page
    {
        public static CountryRadioView Instance = null;

        public CountryRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void Init ()
        {
            int temp = Foundation.Core.Settings.Default.Playlist.CountrySelectedIndex;

            CountryRadioViewModel.Instance.CountriesCollection.Clear();
            CountryRadioViewModel.Instance.CountryRadios.Clear();
            CountryRadioViewModel.Instance.IsRadioProgressVisible = true;
            await CountryRadioViewModel.Instance.PopulateContainer(RadioCategory.Popular);
            // Restoring the captured value undoes any change made to the setting during the
            // awaited population. A stored -1 is then raised to 0.
            Foundation.Core.Settings.Default.Playlist.CountrySelectedIndex = temp;

            if (Foundation.Core.Settings.Default.Playlist.CountrySelectedIndex == -1)
            {
                Foundation.Core.Settings.Default.Playlist.CountrySelectedIndex = 0;
            }
        }

        private void CountryRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}

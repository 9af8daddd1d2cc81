using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for SpotlightRadioView.xaml
    /// </summary>
    public partial class SpotlightRadioView : Page
    {
        /// <summary>
        /// Holds the most recently constructed page, because each constructor overwrites it.
        /// </summary>
        public static SpotlightRadioView Instance = null;

        public SpotlightRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void InitAsync ()
        {
            // Cleared first so old stations never mix with the fetched ones, and the page counter
            // starts again at 1. The indicator is hidden only after the fetch finishes.
            SpotlightRadioViewModel.Instance.SpotlightRadios.Clear();
            SpotlightRadioViewModel.Instance.currentlyDisplayedPage = 1;
            SpotlightRadioViewModel.Instance.IsRadioProgressVisible = true;
            await SpotlightRadioViewModel.Instance.PopulateRadiosAsync(RadioCategory.Popular);
            SpotlightRadioViewModel.Instance.IsRadioProgressVisible = false;
        }

        private void SpotlightRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so each load fetches the stations again.
            InitAsync();
        }
    }
}

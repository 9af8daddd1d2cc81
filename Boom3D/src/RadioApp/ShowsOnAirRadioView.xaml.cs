using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for ShowsOnAirRadioView.xaml
    /// </summary>
    public partial class ShowsOnAirRadioView : Page
    {
        /// <summary>
        /// Holds the most recently constructed page, because each constructor overwrites it.
        /// </summary>
        public static ShowsOnAirRadioView Instance = null;

        public ShowsOnAirRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void InitAsync ()
        {
            // Cleared first so old shows never mix with the fetched ones, and the page counter
            // starts again at 1. The indicator is hidden only after the fetch finishes.
            ShowsOnAirRadioViewModel.Instance.ShowsOnAirRadios.Clear();
            ShowsOnAirRadioViewModel.Instance.currentlyDisplayedPage = 1;
            ShowsOnAirRadioViewModel.Instance.IsRadioProgressVisible = true;
            await ShowsOnAirRadioViewModel.Instance.PopulateRadiosAsync(RadioCategory.Popular);
            ShowsOnAirRadioViewModel.Instance.IsRadioProgressVisible = false;
        }

        private void ShowsOnAirRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so each load fetches the shows again.
            InitAsync();
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for PopularRadioView.xaml
    /// </summary>
    public partial class PopularRadioView : Page
    {
        /// <summary>
        /// Holds the most recently constructed page, because each constructor overwrites it.
        /// </summary>
        public static PopularRadioView Instance = null;

        public PopularRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void Init ()
        {
            // Cleared first so old stations never mix with the fetched ones, and the page counter
            // starts again at 1. The indicator is hidden only after the fetch finishes.
            PopularRadioViewModel.Instance.PopularRadios.Clear();
            PopularRadioViewModel.Instance.currentlyDisplayedPage = 1;
            PopularRadioViewModel.Instance.IsRadioProgressVisible = true;
            await PopularRadioViewModel.Instance.PopulateRadiosAsync(RadioCategory.Popular);
            PopularRadioViewModel.Instance.IsRadioProgressVisible = false;
        }

        private void PopularRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so each load fetches the stations again.
            Init();
        }
    }
}

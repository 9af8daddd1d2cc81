using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for SpecialSelectionRadioView.xaml
    /// </summary>
    public partial class SpecialSelectionRadioView : Page
    {
        /// <summary>
        /// Holds the most recently constructed page, because each constructor overwrites it.
        /// </summary>
        public static SpecialSelectionRadioView Instance = null;

        public SpecialSelectionRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void InitAsync ()
        {
            // Cleared first so old picks never mix with the fetched ones, and the page counter
            // starts again at 1. The indicator is hidden only after the fetch finishes.
            SpecialSelectionRadioViewModel.Instance.SpSelectionRadios.Clear();
            SpecialSelectionRadioViewModel.Instance.currentlyDisplayedPage = 1;
            SpecialSelectionRadioViewModel.Instance.IsRadioProgressVisible = true;
            await SpecialSelectionRadioViewModel.Instance.PopulateRadiosAsync(RadioCategory.Popular);
            SpecialSelectionRadioViewModel.Instance.IsRadioProgressVisible = false;
        }

        private void SpecialSelectionRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so each load fetches the picks again.
            InitAsync();
        }
    }
}

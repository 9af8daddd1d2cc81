using System;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for LocalRadioView.xaml
    /// </summary>
    public partial class LocalRadioView : Page
    {
        /// <summary>
        /// Holds the most recently constructed page, because each constructor overwrites it.
        /// </summary>
        public static LocalRadioView Instance = null;

        public LocalRadioView()
        {
            InitializeComponent();
            Instance = this;
        }

        private async void Init ()
        {
            // Cleared first so old stations never mix with the fetched ones, and the page counter
            // starts again at 1. The indicator is hidden only after the fetch finishes.
            LocalRadioViewModel.Instance.LocalRadios.Clear();
            LocalRadioViewModel.Instance.currentlyDisplayedPage = 1;
            LocalRadioViewModel.Instance.IsRadioProgressVisible = true;
            await LocalRadioViewModel.Instance.PopulateRadiosAsync(RadioCategory.Popular);
            LocalRadioViewModel.Instance.IsRadioProgressVisible = false;
        }

        private void LocalRadioControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }
    }
}

using Boom3D.Controls;
using Boom3D.Helpers;
using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// View model for the special selection station list, loaded page by page on scroll. The newest
    /// instance is published through Instance.
    /// </summary>
    public class SpecialSelectionRadioViewModel : NotifyPropertyChanged
    {
        #region [ Declarations ]

        public static SpecialSelectionRadioViewModel Instance;
        private readonly RadioService _radioServices;
        public ICommand MasterListViewScrollCommand { get; private set; }

        private bool isRadioContentProgressVisible;
        private bool isRadioProgressVisible;
        
        private RadioHelper radioHelper;
        private bool isPageLoading;
        private bool lastPageLoadSucceeded;

        #endregion

        #region [ Properties ]

        public bool IsRadioContentProgressVisible
        {
            get
            {
                return isRadioContentProgressVisible;
            }
            set
            {
                isRadioContentProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioContentProgressVisible));
            }
        }

        public bool IsRadioProgressVisible
        {
            get
            {
                return isRadioProgressVisible;
            }
            set
            {
                isRadioProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioProgressVisible));
            }
        }

        public ObservableCollection<RadioContent> SpSelectionRadios { get; set; }

        /// <summary>
        /// Last page appended to SpSelectionRadios. The constructor sets it to 1, the page of the
        /// first load.
        /// </summary>
        internal int currentlyDisplayedPage = -1;
        /// <summary>
        /// Stays -1 until the first successful load, so the scroll handler cannot request page 2
        /// before page 1 has arrived.
        /// </summary>
        internal int pagesCount = -1;

        #endregion

        public SpecialSelectionRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            SpSelectionRadios = new ObservableCollection<RadioContent>();
            Instance = this;
            _radioServices = radioServices;
            MasterListViewScrollCommand = new RelayCommand(MasterListViewScrollChanged);
            currentlyDisplayedPage = 1;
        }

        /// <summary>
        /// To populate the next page of radios on scroll ended.
        /// </summary>
        private async void MasterListViewScrollChanged(object obj)
        {

            ScrollChangedEventArgs s = obj as ScrollChangedEventArgs;
            // Scroll events are ignored while the list is still empty.
            if (SpSelectionRadios.Count != 0)
            {
                var scrollViewer = LibraryHelper.GetScroll(SpecialSelectionRadioView.Instance.MasterListview);
                if (scrollViewer == null)
                    return;
                // Loads only when the vertical offset exactly equals the scrollable height, at the
                // very bottom of the list.
                if (s.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Example: with page 2 shown and pagesCount 3, page 3 is loaded. At 3 of 3
                    // nothing more is requested.
                    if (currentlyDisplayedPage < pagesCount && !isPageLoading)
                    {
                        isPageLoading = true;
                        try
                        {
                            IsRadioContentProgressVisible = true;
                            await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                            IsRadioContentProgressVisible = false;
                            // Advanced after the awaited load returns successfully, even if that
                            // load added no rows.
                            if (lastPageLoadSucceeded)
                                currentlyDisplayedPage = currentlyDisplayedPage + 1;
                        }
                        finally
                        {
                            isPageLoading = false;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// To populate the Special Selection radios onto ObservableCollection.
        /// </summary>
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            lastPageLoadSucceeded = false;
            // When offline, the network error is shown and SpSelectionRadios is not changed.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                var SpecialSelectionRadioResult = await _radioServices.GetSpecialSelectionRadios(pageNo);
                if (SpecialSelectionRadioResult.IsSuccess && SpecialSelectionRadioResult.Value != null)
                {
                    // Replaced on each successful page, so the newest response sets the page
                    // limit.
                    pagesCount = SpecialSelectionRadioResult.Value.Body.TotalPages;

                    // Rows are collected here and added to SpSelectionRadios only once their flags
                    // are set.
                    var specialSelectionRadios = new System.Collections.Generic.List<RadioContent>();
                    for (int i = 0; i < SpecialSelectionRadioResult.Value.Body.Content.Count; i++)
                    {
                        RadioContent specialSelectionRadioContent = new RadioContent()
                        {
                            Type = SpecialSelectionRadioResult.Value.Body.Content[i].Type,
                            Permalink = SpecialSelectionRadioResult.Value.Body.Content[i].Permalink,
                            Name = SpecialSelectionRadioResult.Value.Body.Content[i].Name,
                            BaseLine = SpecialSelectionRadioResult.Value.Body.Content[i].Baseline,
                            Description = SpecialSelectionRadioResult.Value.Body.Content[i].Description,
                            Logo = SpecialSelectionRadioResult.Value.Body.Content[i].Logo,
                            SmallLogo = SpecialSelectionRadioResult.Value.Body.Content[i].SmallLogo,
                            Country = SpecialSelectionRadioResult.Value.Body.Content[i].Country,
                            Timezone = SpecialSelectionRadioResult.Value.Body.Content[i].Timezone,
                            Language = SpecialSelectionRadioResult.Value.Body.Content[i].Language,
                            Web = SpecialSelectionRadioResult.Value.Body.Content[i].Web,
                            TechRating = SpecialSelectionRadioResult.Value.Body.Content[i].TechRating
                        };
                        specialSelectionRadios.Add(specialSelectionRadioContent);
                    }

                    foreach (var rd in specialSelectionRadios)
                    {
                        if (radioHelper.selectedRadio != null)
                        {
                            // The row matching the selected radio by Permalink becomes
                            // selectedRadio, so updates to the playing state reach the visible
                            // row.
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                radioHelper.selectedRadio = rd;
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    rd.CurrentlyPlaying = true;
                                }
                                // While the play/pause button is disabled, the selected row is
                                // marked as not loaded.
                                if (Settings.Default.Player.IsPlayPauseButtonEnabled == false)
                                {
                                    rd.IsLoaded = false;
                                }
                            }
                            else
                            {
                                rd.CurrentlyPlaying = false;
                            }
                        }
                        else
                        {
                            // With no selected radio, every row is marked as not playing.
                            rd.CurrentlyPlaying = false;
                        }

                        // Favourite status is a snapshot of RadioHelper's favourites when the page
                        // is loaded, matched by Permalink.
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                            rd.FavouriteStatus = true;
                        else
                            rd.FavouriteStatus = false;

                        // Each page is appended after the ones already shown.
                        SpSelectionRadios.Add(rd);
                    }
                    lastPageLoadSucceeded = true;
                }
            }
            catch (Exception)
            {

            }
        }


    }
}

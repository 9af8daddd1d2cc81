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
    /// View model for the popular stations list, loaded page by page on scroll. The newest instance
    /// is published through Instance.
    /// </summary>
    public class PopularRadioViewModel : NotifyPropertyChanged
    {
        #region [ Declarations ]

        public static PopularRadioViewModel Instance;
        private readonly RadioService _radioServices;
        public ICommand MasterListViewScrollCommand { get; private set; }

        private bool isRadioContentProgressVisible;
        private bool isRadioProgressVisible;

        private RadioHelper radioHelper;
        private bool isLoadingNextPage;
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

        public ObservableCollection<RadioContent> PopularRadios { get; set; }

        /// <summary>
        /// Last page appended to PopularRadios. The constructor sets it to 1 because the first load
        /// is page 1.
        /// </summary>
        internal int currentlyDisplayedPage = -1;

        /// <summary>
        /// Stays -1 until a page loads, which keeps the scroll handler from requesting page 2 too
        /// early.
        /// </summary>
        internal int pagesCount = -1;

        #endregion
        public PopularRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            PopularRadios = new ObservableCollection<RadioContent>();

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
            // Scroll events are ignored until the first page has filled the list.
            if (PopularRadios.Count != 0)
            {
                var scrollViewer = LibraryHelper.GetScroll(PopularRadioView.Instance.MasterListview);
                if (scrollViewer == null)
                    return;
                // Loads only when scrolled exactly to the bottom of the list's scroll viewer.
                if (s.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Example: with page 3 shown and pagesCount 4, page 4 is loaded. After that, 4
                    // < 4 stops further requests.
                    if (currentlyDisplayedPage < pagesCount && !isLoadingNextPage)
                    {
                        isLoadingNextPage = true;
                        IsRadioContentProgressVisible = true;
                        try
                        {
                            await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                        }
                        finally
                        {
                            IsRadioContentProgressVisible = false;
                            isLoadingNextPage = false;
                        }
                        // Advanced after the awaited load returns, only when the page loaded.
                        if (lastPageLoadSucceeded)
                            currentlyDisplayedPage = currentlyDisplayedPage + 1;
                    }
                }
            }
        }



        /// <summary>
        /// To populate the Popular radios onto ObservableCollection.
        /// </summary>
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            lastPageLoadSucceeded = false;
            // When offline, the network error is shown and the list is left unchanged.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                var popularRadioResult = await _radioServices.GetPopularRadios(pageNo);
                if (popularRadioResult.IsSuccess && popularRadioResult.Value != null)
                {
                    // Taken from each successful response, so the latest page decides the page
                    // limit.
                    pagesCount = popularRadioResult.Value.Body.TotalPages;

                    // This local list shadows the PopularRadios property. Rows reach the bound
                    // collection only after marking, through this.PopularRadios.
                    var PopularRadios = new System.Collections.Generic.List<RadioContent>();
                    for (int i = 0; i < popularRadioResult.Value.Body.Content.Count; i++)
                    {
                        RadioContent popularRadioContent = new RadioContent()
                        {
                            Type = popularRadioResult.Value.Body.Content[i].Type,
                            Permalink = popularRadioResult.Value.Body.Content[i].Permalink,
                            Name = popularRadioResult.Value.Body.Content[i].Name,
                            BaseLine = popularRadioResult.Value.Body.Content[i].Baseline,
                            Description = popularRadioResult.Value.Body.Content[i].Description,
                            Logo = popularRadioResult.Value.Body.Content[i].Logo,
                            SmallLogo = popularRadioResult.Value.Body.Content[i].SmallLogo,
                            Country = popularRadioResult.Value.Body.Content[i].Country,
                            Timezone = popularRadioResult.Value.Body.Content[i].Timezone,
                            Language = popularRadioResult.Value.Body.Content[i].Language,
                            Web = popularRadioResult.Value.Body.Content[i].Web,
                            TechRating = popularRadioResult.Value.Body.Content[i].TechRating
                        };
                        PopularRadios.Add(popularRadioContent);
                    }

                    foreach (var rd in PopularRadios)
                    {
                        // The row matching the selected radio by Permalink replaces it as
                        // selectedRadio, so playing-state updates reach the visible row.
                        if (radioHelper.selectedRadio != null)
                        {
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
                            rd.CurrentlyPlaying = false;
                        }

                        // Favourite state reflects RadioHelper's favourites at the time of
                        // loading.
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                            rd.FavouriteStatus = true;
                        else
                            rd.FavouriteStatus = false;

                        // this. is required here: without it the row would go into the local list
                        // being enumerated.
                        this.PopularRadios.Add(rd);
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

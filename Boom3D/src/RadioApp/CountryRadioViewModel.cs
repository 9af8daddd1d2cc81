/*
 * Drives a country browser with two lists: countries, and the stations of the chosen country. Both
 * are filled page by page from RadioService into observable collections that the view binds to.
 * PopulateContainer appends a page of countries. Setting SelectedCountryItem records the country's
 * name and code, clears the station list and loads station page 1 through PopulateRadiosAsync. Two
 * scroll commands load the next page of either list when its view reaches the bottom, each with
 * its own page counter, total-page count and loading flag. Each loaded station is matched by
 * Permalink against RadioHelper's selected station and favourites to set its playing, loaded and
 * favourite flags.
 */
using Loc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Boom3D.Helpers;
using static Foundation.Core.Settings;
using Foundation.RadioApi;
using Foundation.Common;
using Foundation.Core.Services;
using Foundation.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Boom3D.Controls;

namespace Boom3D.RadioApp
{
    public class CountryRadioViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Total country pages from the last successful response, and -1 until one arrives. While
        /// it is -1, the scroll check currentlyDisplayedPage &lt; pagesCount fails, so no further
        /// page is requested.
        /// </summary>
        internal int pagesCount = -1;
        public int currentlyDisplayedPage = -1;
        public string countryCode = "";
        /// <summary>
        /// The same pair for the station list. RadiopagesCount comes from the last accepted station
        /// response, and currentlyDisplayedRadioPage becomes 1 when a country is chosen.
        /// </summary>
        internal int RadiopagesCount = -1;
        public int currentlyDisplayedRadioPage = -1;
        /// <summary>
        /// Set while a scroll-triggered load is awaited, so more scroll events at the bottom do not
        /// start a second request for the same page.
        /// </summary>
        private bool isCountryPageLoading;
        private bool isRadioPageLoading;

        //Actual RadioService
        private RadioHelper radioHelper;
        private readonly RadioService _radioServices;

        /// <summary>
        /// Points at the most recently constructed view model. PopulateRadiosAsync and
        /// HandleCountryChange read and write the country code and page counter through it.
        /// </summary>
        public static CountryRadioViewModel Instance;

        public ICommand CountryListViewScrollCommand { get; private set; }
        public ICommand CountryContentsListviewScrollCommand { get; private set; }

        // Observable Collection of Countries and Radios
        public ObservableCollection<CountryContent> CountriesCollection { get; set; }
        public ObservableCollection<RadioContent> CountryRadios { get; set;}

        /// <summary>
        /// Backing field of SelectedCountryItem. It holds the CountryContent last picked and is
        /// never reset to null by the setter.
        /// </summary>
        public object _selectedCountryItem;
        private bool isRadioProgressVisible = false;
        private bool isRadioSubContentProgressVisible = false;
        private bool isRadioContentProgressVisible = false;

        /// <summary>
        /// Shows the localised placeholder until a country is picked, then that country's name.
        /// </summary>
        private string selectedCountry = LocStrings.CountryText;
        public string SelectedCountry
        {
            get => selectedCountry;
            set
            {
                selectedCountry = value;
                OnPropertyChanged(nameof(SelectedCountry));
            }
        }
        public bool IsRadioContentProgressVisible
        {
            get => isRadioContentProgressVisible;
            set
            {
                isRadioContentProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioContentProgressVisible));
            }
        }

        public bool IsRadioSubContentProgressVisible
        {
            get => isRadioSubContentProgressVisible;
            set
            {
                isRadioSubContentProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioSubContentProgressVisible));
            }
        }

        public bool IsRadioProgressVisible
        {
            get => isRadioProgressVisible;
            set
            {
                isRadioProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioProgressVisible));
            }
        }

        //Populates Country Page 
        public async Task PopulateContainer(int pageNo = 1)
        {
            // With no connection, the shared network-error overlay is shown, nothing is requested
            // and the collection keeps its items.
            if (LibraryHelper.IsInternetAvailable() == false)
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }
            try
            {
                var response = await _radioServices.GetCountries(pageNo);

                // An unsuccessful response or a null value leaves pagesCount and the collection as
                // they were.
                if (response.IsSuccess && response.Value != null)
                {
                    // TotalPages is refreshed by every successful page, so the scroll limit
                    // follows the last figure the service reported.
                    pagesCount = response.Value.Body.TotalPages;
                    // Temporary List
                    List<CountryContent> ContentList = new List<CountryContent>();

                    // Adding All Content To Temporary List
                    for (int i = 0; i < response.Value.Body.Content.Count; i++)
                    {
                        CountryContent content = new CountryContent
                        {
                            //Basic Details
                            Type = response.Value.Body.Content[i].Type,
                            Permalink = response.Value.Body.Content[i].Permalink,
                            Name = response.Value.Body.Content[i].Name,
                            //Additional Details
                            ChildCount = response.Value.Body.Content[i].ChildCount,
                            ProductCount = response.Value.Body.Content[i].ProductCount,
                            Logo = response.Value.Body.Content[i].Logo,
                            CountryCode = response.Value.Body.Content[i].CountryCode,
                        };

                        ContentList.Add(content);
                    }

                    // Adding Items to Observable Collection
                    foreach (var contentItem in ContentList)
                    {
                        // Items reach the bound collection only after the whole page is copied. An
                        // exception while copying is swallowed by the catch below and adds
                        // nothing.
                        CountriesCollection.Add(contentItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //Populate Radios of the selected Country
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            if (LibraryHelper.IsInternetAvailable() == false)
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }
            try
            {
                // The country code is captured before the await and compared after it. If DE was
                // requested and FR is selected while the request runs, the DE page is dropped
                // instead of being appended to FR's stations.
                var requestedCountryCode = Instance.countryCode;
                var response = await _radioServices.GetLocalRadiosAsync(requestedCountryCode, pageNo);
                if (Instance.countryCode != requestedCountryCode)
                    return;

                if (response.IsSuccess && response.Value != null)
                {
                    // Only a response for the still-selected country updates the total station
                    // page count.
                    RadiopagesCount = response.Value.Body.TotalPages;
                    // Making temporary list
                    List<RadioContent> ContentList = new List<RadioContent>();

                    // Adding details in temporary list
                    for (int i = 0; i < response.Value.Body.Content.Count; i++)
                    {
                        RadioContent rd = new RadioContent
                        {
                            Type = response.Value.Body.Content[i].Type,
                            Permalink = response.Value.Body.Content[i].Permalink,
                            Name = response.Value.Body.Content[i].Name,
                            BaseLine = response.Value.Body.Content[i].Baseline,
                            Description = response.Value.Body.Content[i].Description,
                            Logo = response.Value.Body.Content[i].Logo,
                            SmallLogo = response.Value.Body.Content[i].SmallLogo,
                            Country = response.Value.Body.Content[i].Country,
                            Timezone = response.Value.Body.Content[i].Timezone,
                            Language = response.Value.Body.Content[i].Language,
                            Web = response.Value.Body.Content[i].Web,
                            TechRating = response.Value.Body.Content[i].TechRating
                        };
                        ContentList.Add(rd);
                    }

                    // Iterate through all content
                    foreach (var rd in ContentList)
                    {
                        //check if it is currently playing
                        if (radioHelper.selectedRadio != null)
                        {
                            // Matching is by Permalink rather than object identity, because every
                            // page builds new RadioContent objects.
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                // The helper's selected station is replaced by this new instance,
                                // so the list item and the helper's selection are the same object
                                // from here on.
                                radioHelper.selectedRadio = rd;
                                //Check if this radio is currently playing
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    // CurrentlyPlaying is only ever set true here. When the
                                    // settings say nothing plays, it keeps its default false.
                                    rd.CurrentlyPlaying = true;
                                }
                                //Check if the radio is already loaded
                                if (!Settings.Default.Player.IsPlayPauseButtonEnabled)
                                {
                                    // A disabled play/pause button marks the selected station as
                                    // not yet loaded. Otherwise IsLoaded keeps its default true.
                                    rd.IsLoaded = false;
                                }
                            }
                            else
                            {
                                // Every other station shows as loaded and not playing.
                                rd.IsLoaded = true;
                                rd.CurrentlyPlaying = false;
                            }
                        }
                        else
                        {
                            // With no selected station, IsLoaded stays at its default true.
                            rd.CurrentlyPlaying = false;
                        }

                        // Checking if it is favourite
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                        {
                            // A favourite saved earlier matches this fresh object because the
                            // comparison uses Permalink.
                            rd.FavouriteStatus = true;
                        }
                        else
                        {
                            rd.FavouriteStatus = false;
                        }

                        //Adding Items to Observable Collection
                        CountryRadios.Add(rd);

                    }
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates empty collections, takes RadioHelper from the service provider, registers itself
        /// as Instance and wires both scroll commands. Setting currentlyDisplayedPage to 1 means
        /// country scroll paging treats page 1 as already shown.
        /// </summary>
        public CountryRadioViewModel(RadioService radioServices)
        {
            currentlyDisplayedPage = 1;
            radioHelper = ServiceProvider.Get<RadioHelper>();

            CountriesCollection = new ObservableCollection<CountryContent>();
            CountryRadios = new ObservableCollection<RadioContent>();
            Instance = this;

            _radioServices = radioServices;
            CountryListViewScrollCommand = new RelayCommand(CountryListViewScrollChanged);
            CountryContentsListviewScrollCommand = new RelayCommand(CountryContentsListviewScrollChanged);
        }

        /// <summary>
        /// Bound to the station list's scroll-changed event. It loads the next station page when
        /// the view sits at its bottom.
        /// </summary>
        private async void CountryContentsListviewScrollChanged(object obj)
        {

            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;
            // Paging only extends a list that already holds stations, so an empty list never
            // triggers a load here.
            if (CountryRadios.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(CountryRadioView.Instance.CountryContentsListview);
                if (scrollViewer == null)
                {
                    return;
                }
                // Exact equality with ScrollableHeight means the view is at its very bottom. When
                // the list fits without scrolling, both values are 0, so any scroll-changed event
                // there counts.
                if (e.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Example: with RadiopagesCount 3 and page 1 shown, reaching the bottom loads
                    // page 2 and then page 3. At page 3, 3 < 3 fails and loading stops.
                    if (currentlyDisplayedRadioPage < RadiopagesCount && !isRadioPageLoading)
                    {
                        isRadioPageLoading = true;
                        IsRadioContentProgressVisible = true;
                        // The count before the load shows whether the page added anything. An
                        // offline check, a failed request or a dropped stale response adds
                        // nothing, so the counter stays and the next scroll to the bottom retries
                        // the same page.
                        int countBeforeLoad = CountryRadios.Count;
                        await PopulateRadiosAsync(currentlyDisplayedRadioPage + 1);
                        IsRadioContentProgressVisible = false;
                        // Advanced after the await only when the page added stations.
                        if (CountryRadios.Count > countBeforeLoad)
                            currentlyDisplayedRadioPage = currentlyDisplayedRadioPage + 1;
                        // Cleared only after the counter is updated, so a new request cannot start
                        // for the page that just arrived.
                        isRadioPageLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same paging scheme for the country list, with its own counter, total, loading
        /// flag and the sub-content progress indicator.
        /// </summary>
        private async void CountryListViewScrollChanged(object obj)
        {
            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;

            if (CountriesCollection.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(CountryRadioView.Instance.CountryListview);
                if (scrollViewer == null)
                {
                    return;
                }
                if (e.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    if (currentlyDisplayedPage < pagesCount && !isCountryPageLoading)
                    {
                        isCountryPageLoading = true;
                        IsRadioSubContentProgressVisible = true;
                        int countBeforeLoad = CountriesCollection.Count;
                        await PopulateContainer(currentlyDisplayedPage + 1);
                        IsRadioSubContentProgressVisible = false;
                        // Example: with pagesCount 5 and page 2 shown, a successful load of page 3
                        // adds countries and the counter moves to 3.
                        if (CountriesCollection.Count > countBeforeLoad)
                            currentlyDisplayedPage = currentlyDisplayedPage + 1;
                        isCountryPageLoading = false;
                    }
                }
            }
        }
        public object SelectedCountryItem
        {
            get
            {
                return _selectedCountryItem;
            }
            set
            {
                // Null and the current item are ignored, so selecting the same country again does
                // not reload its stations.
                if (_selectedCountryItem != value && value != null)
                {
                    _selectedCountryItem = value;
                    OnPropertyChanged(nameof(SelectedCountryItem));
                    // Not awaited: HandleCountryChange is async void and runs up to its first
                    // await before the setter returns.
                    HandleCountryChange(value);
                }
            }
        }

        private async void HandleCountryChange(object NewValue)
        {
            CountryContent contentItem = (CountryContent)NewValue;
            // The page counter returns to 1 because the new country's stations restart from page
            // 1.
            Instance.currentlyDisplayedRadioPage = 1;
            this.SelectedCountry = contentItem.Name;
            // countryCode must be set before PopulateRadiosAsync, which reads it both as the
            // request parameter and for the stale-response check.
            Instance.countryCode = contentItem.CountryCode;
            IsRadioProgressVisible = true;
            // The old country's stations are cleared first, so page 1 of the new country is not
            // appended after them.
            CountryRadios.Clear();
            await PopulateRadiosAsync(1);
            IsRadioProgressVisible = false;
        }
    }
}

/*
 * Backs a genre-based radio browser. PopulateContainer fills GenreCollection with genres from the
 * radio service. Choosing a genre through SelectedMusicGenreItem clears GenreRadios and loads page
 * 1 of that genre's stations, and the scroll command appends later pages once the list reaches its
 * bottom. Before each station is added, it is marked against the shared RadioHelper's selected
 * radio and favourites. The current genre and page counter are reached through the static
 * Instance, so a station load compares the genre after its await and drops the result if the user
 * has since picked another genre.
 */
using Boom3D.Controls;
using Boom3D.Helpers;
using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Loc;

namespace Boom3D.RadioApp
{
    public class MusicGenreRadioViewModel : NotifyPropertyChanged
    {
        private RadioHelper radioHelper;
        #region [ Properties ]

        /// <summary>
        /// The genre whose stations GenreRadios holds. It is set on selection and read back through
        /// Instance by the load methods, so they can tell whether the genre changed while a request
        /// was awaited.
        /// </summary>
        public GenreContent genre;
        private readonly RadioService _radioServices;
        /// <summary>
        /// Set by the constructor to the newest instance. Genre and page state are read and written
        /// through it rather than through this.
        /// </summary>
        public static MusicGenreRadioViewModel Instance;
        private bool isRadioContentProgressVisible;
        private bool isRadioSubContentProgressVisible;
        private bool isRadioProgressVisible;
        /// <summary>
        /// Backing field for SelectedMusicGenreItem. It holds a GenreContent once a genre has been
        /// chosen.
        /// </summary>
        public object _selectedMusicGenreItem;

        public ICommand GenreContentsListviewScrollCommand { get; private set; }



        public ObservableCollection<GenreContent> GenreCollection { get; set; }

        public ObservableCollection<RadioContent> GenreRadios { get; set; }

        /// <summary>
        /// Starts as a localized default label and is replaced by the selected genre's name in
        /// OnSelectedMusicGenreItemChanged.
        /// </summary>
        string selectedGenre = LocStrings.MusicGenreText;

        public string SelectedGenre
        {
            get => selectedGenre;
            set
            {
                selectedGenre = value;
                OnPropertyChanged(nameof(SelectedGenre));
            }
        }

        /// <summary>
        /// Shown by the scroll handler while a next page is being appended, as distinct from
        /// IsRadioProgressVisible, which covers the first-page load after a genre is chosen.
        /// </summary>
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

        public bool IsRadioSubContentProgressVisible
        {
            get
            {
                return isRadioSubContentProgressVisible;
            }
            set
            {
                isRadioSubContentProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioSubContentProgressVisible));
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

        #endregion
        /// <summary>
        /// TotalPages from the last successful station response, or -1 until then. At -1 the scroll
        /// handler's check currentlyDisplayedPage &lt; pagesCount (1 &lt; -1) fails, so no extra
        /// page is requested before a first load succeeds.
        /// </summary>
        internal int pagesCount = -1;
        /// <summary>
        /// The last page appended to GenreRadios. The constructor and each genre selection set it
        /// to 1, and the scroll handler adds one after a page loads for the same genre.
        /// </summary>
        public int currentlyDisplayedPage = -1;
        /// <summary>
        /// Set by PopulateRadiosAsync when the requested page was received for the current genre.
        /// </summary>
        private bool lastPageLoaded;
        /// <summary>
        /// Lets only one next-page request run at a time, because the scroll event can fire
        /// repeatedly at the bottom while a request is still awaited.
        /// </summary>
        private bool isPageLoading;

        /// <summary>
        /// RadioHelper comes from the service locator rather than from a parameter. The page
        /// counter starts at 1 because page 1 is loaded when a genre is selected.
        /// </summary>
        public MusicGenreRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            GenreCollection = new ObservableCollection<GenreContent>();
            GenreRadios = new ObservableCollection<RadioContent>();

            Instance = this;
            _radioServices = radioServices;

            currentlyDisplayedPage = 1;
            GenreContentsListviewScrollCommand = new RelayCommand(GenreContentsListviewScrollChanged);
        }


        /// <summary>
        /// To populate the genre radios onto ObservableCollection.
        /// </summary>
        /// <param name="pageNo"></param>

        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            // Cleared first, so every early exit reports the page as not loaded to the scroll
            // handler. Early exits are no network, a changed genre, a failed result or an
            // exception before the success branch.
            lastPageLoaded = false;
            // When offline, shows the container's network error and returns without touching
            // GenreRadios.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            // Exceptions from the request or from mapping are caught below and discarded. The
            // method then completes normally, keeping any rows already added.
            try
            {
                // The genre is captured before the await. If another genre is picked while the
                // request runs, the reply belongs to the old genre and is dropped instead of being
                // appended to the new genre's list.
                var requestedGenre = Instance.genre;
                var radioGenreResult = await _radioServices.GetStationRadios(requestedGenre.Permalink, pageNo);
                if (Instance.genre != requestedGenre)
                    return;
                if (radioGenreResult.IsSuccess && radioGenreResult.Value != null)
                {
                    lastPageLoaded = true;
                    // The total page count is refreshed from every successful page, so later
                    // scroll loads compare against the server's latest figure.
                    pagesCount = radioGenreResult.Value.Body.TotalPages;

                    // Response items are copied field by field into RadioContent objects before
                    // any state is applied.
                    List<RadioContent> searchRadios = new List<RadioContent>();
                    for (int i = 0; i < radioGenreResult.Value.Body.Content.Count; i++)
                    {
                        var searchRadioContent = new RadioContent()
                        {
                            Type = radioGenreResult.Value.Body.Content[i].Type,
                            Permalink = radioGenreResult.Value.Body.Content[i].Permalink,
                            Name = radioGenreResult.Value.Body.Content[i].Name,
                            BaseLine = radioGenreResult.Value.Body.Content[i].Baseline,
                            Description = radioGenreResult.Value.Body.Content[i].Description,
                            Logo = radioGenreResult.Value.Body.Content[i].Logo,
                            SmallLogo = radioGenreResult.Value.Body.Content[i].SmallLogo,
                            Country = radioGenreResult.Value.Body.Content[i].Country,
                            Timezone = radioGenreResult.Value.Body.Content[i].Timezone,
                            Language = radioGenreResult.Value.Body.Content[i].Language,
                            Web = radioGenreResult.Value.Body.Content[i].Web,
                            TechRating = radioGenreResult.Value.Body.Content[i].TechRating
                        };
                        searchRadios.Add(searchRadioContent);
                    }

                    // A station whose Permalink matches the helper's selected radio becomes the
                    // new selectedRadio object, so playback state follows the visible row. It is
                    // marked playing only when settings say radio is playing, and IsLoaded is
                    // cleared while the play/pause button is disabled. Other stations get IsLoaded
                    // true and CurrentlyPlaying false. With no selected radio, only
                    // CurrentlyPlaying is set to false.
                    foreach (var rd in searchRadios)
                    {
                        if (radioHelper.selectedRadio == null)
                        {
                            rd.CurrentlyPlaying = false;
                        }
                        else if (radioHelper.selectedRadio != null)
                        {
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                radioHelper.selectedRadio = rd;
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    rd.CurrentlyPlaying = true;
                                }
                                if (Settings.Default.Player.IsPlayPauseButtonEnabled == false)
                                {
                                    rd.IsLoaded = false;
                                }
                            }
                            else
                            {
                                rd.IsLoaded = true;
                                rd.CurrentlyPlaying = false;
                            }
                        }

                        // The favourite flag comes from a Permalink match against the helper's
                        // favourites, scanned once per station.
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                        {
                            rd.FavouriteStatus = true;
                        }
                        else
                        {
                            rd.FavouriteStatus = false;
                        }
                        // Rows are appended after the existing ones, in response order.
                        GenreRadios.Add(rd);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// To populate the next page of genre radios on scroll ended.
        /// </summary>
        private async void GenreContentsListviewScrollChanged(object obj)
        {

            // The command parameter is expected to be the list view's ScrollChangedEventArgs.
            ScrollChangedEventArgs s = obj as ScrollChangedEventArgs;
            // No paging happens while the list is empty, for example before the first genre load
            // has finished.
            if (GenreRadios.Count != 0)
            {
                var scrollViewer = LibraryHelper.GetScroll(MusicGenreRadioView.Instance.GenreContentsListview);
                if (scrollViewer == null)
                    return;
                // Loads only when scrolled exactly to the end, that is when VerticalOffset equals
                // ScrollableHeight.
                if (s.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // For example, with pagesCount 5 and page 2 shown, page 3 is requested. Once
                    // page 5 is shown, nothing more is requested.
                    if (currentlyDisplayedPage < pagesCount && !isPageLoading)
                    {
                        isPageLoading = true;
                        IsRadioContentProgressVisible = true;
                        // Captured so the counter is not advanced for a genre that changed during
                        // the await. In that case the selection has already reset the counter to 1
                        // for the new genre.
                        var requestedGenre = Instance.genre;
                        await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                        IsRadioContentProgressVisible = false;
                        // The counter advances only when the awaited load received the page for
                        // the same genre.
                        if (lastPageLoaded && Instance.genre == requestedGenre)
                            currentlyDisplayedPage = currentlyDisplayedPage + 1;
                        isPageLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// To populate the genre container on container load.
        /// </summary>
        /// <param name="pageNo"></param>
        public async Task PopulateContainer(int pageNo = 1)
        {
            // When offline, shows the network error and adds no genres.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                // Fetches one page of genres, page 1 by default. No genre page counter is kept, so
                // each call appends to GenreCollection.
                var radioGenreResult = await _radioServices.GetMusicGenreRadios(pageNo);
                if (radioGenreResult.IsSuccess && radioGenreResult.Value != null)
                {
                    // Only the genre fields listed here are copied from each response item.
                    List<GenreContent> searchRadios = new List<GenreContent>();
                    for (int i = 0; i < radioGenreResult.Value.Body.Content.Count; i++)
                    {
                        var searchRadioContent = new GenreContent()
                        {
                            Type = radioGenreResult.Value.Body.Content[i].Type,
                            Permalink = radioGenreResult.Value.Body.Content[i].Permalink,
                            Name = radioGenreResult.Value.Body.Content[i].Name,
                            ChildCount = radioGenreResult.Value.Body.Content[i].ChildCount,
                            ProductCount = radioGenreResult.Value.Body.Content[i].ProductCount,
                            Logo = radioGenreResult.Value.Body.Content[i].Logo
                        };
                        searchRadios.Add(searchRadioContent);
                    }

                    foreach (var item in searchRadios)
                    {
                        GenreCollection.Add(item);
                    }
                }
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Null and the already-selected item are ignored, so clearing the selection or picking the
        /// same genre again does not reload. Any other value raises the change and loads that
        /// genre's stations.
        /// </summary>
        public object SelectedMusicGenreItem
        {
            get => this._selectedMusicGenreItem;
            set
            {
                if (_selectedMusicGenreItem != value && value != null)
                {
                    this._selectedMusicGenreItem = value;
                    this.OnPropertyChanged(nameof(SelectedMusicGenreItem));
                    this.OnSelectedMusicGenreItemChanged(value);

                }
            }
        }


        /// <summary>
        /// To handle the music genre selected changes and to populate the genre radios.
        /// </summary>
        /// <param name="newValue"></param>
        private async void OnSelectedMusicGenreItemChanged(object newValue)
        {
            // The bound item is cast directly to GenreContent.
            GenreContent selectedMusicGenre = (GenreContent)newValue;
            // The page counter is reset and the list cleared before the genre is set. Setting
            // genre before the await lets a load still in flight for the old genre see the switch
            // and drop its rows.
            Instance.currentlyDisplayedPage = 1;
            GenreRadios.Clear();
            Instance.genre = selectedMusicGenre;
            SelectedGenre = Instance.genre.Name;
            string[] genrePlaylist = Instance.genre.Permalink.Split('/');
            string collectionText = genrePlaylist[genrePlaylist.Length - 1].ToUpper();
            // The full progress indicator covers the first-page load and is hidden when the load
            // returns, whatever its outcome.
            IsRadioProgressVisible = true;
            await PopulateRadiosAsync(1);
            IsRadioProgressVisible = false;
        }
    }
}

/*
 * Backs the radio browser. It loads the topic list and the music genre list from RadioService into
 * observable collections, and fills TopicRadios with the stations of the chosen topic or genre,
 * one page at a time. Choosing an item through SelectedTopicItem or SelectedMusicTopicItem clears
 * TopicRadios, sets currentlyDisplayedPage to 1 and loads page 1. Scrolling to the bottom then
 * loads the next page while pages remain. Each new choice bumps loadGeneration, and a station load
 * started under an older value drops its reply, so stations from a previous choice don't mix into
 * the current list.
 */
using Boom3D.Controls;
using Boom3D.Helpers;
using Boom3D.RadioApp;
using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.RadioApp
{
    public class TopicRadioViewModel : Foundation.Core.NotifyPropertyChanged
    {
        /// <summary>
        /// Playback state and favourites are read from this shared helper, and PopulateRadiosAsync
        /// replaces its selectedRadio with the freshly loaded instance of the same station.
        /// </summary>
        private RadioHelper radioHelper;
        /// <summary>
        /// Total page count from the last accepted station reply. It stays -1 until one arrives, so
        /// if the first load fails the scroll check 1 &lt; -1 is false and no paging starts.
        /// </summary>
        internal int pagesCount = -1;
        /// <summary>
        /// Set while a scroll-triggered page load runs, so further bottom-of-list scroll events
        /// don't start a second, overlapping load.
        /// </summary>
        private bool isPageLoading;
        /// <summary>
        /// Bumped on each new topic or genre choice. Loads compare the value they captured before
        /// awaiting with the current one.
        /// </summary>
        private int loadGeneration;
        public ICommand HideMusicTopicCommand { get; set; }
        public ObservableCollection<TopicContent> TopicCollection { get; set; }
        public ICommand TopicContentsListviewScrollCommand { get; private set; }
        public ObservableCollection<GenreContent> MusicTopicCollection { get; set; }
        /// <summary>
        /// Holds the chosen TopicContent or GenreContent. Because it is dynamic, Name and Permalink
        /// are resolved at run time on whichever type it holds.
        /// </summary>
        public dynamic mySelectedItem = null;
        /// <summary>
        /// Last station page shown for the current choice. It is reset to 1 on each choice and
        /// advanced by the scroll handler.
        /// </summary>
        public int currentlyDisplayedPage = -1;
        public ObservableCollection<RadioContent> TopicRadios { get; set; }


        /// <summary>
        /// Heading text. It starts as the localized default and then shows the chosen topic or
        /// genre name.
        /// </summary>
        string selectedTopic = Loc.LocStrings.TopicText;
        public string SelectedTopic
        {
            get { return selectedTopic; }
            set
            {
                selectedTopic = value;
                OnPropertyChanged("SelectedTopic");
            }
        }

        bool isMusicGridVisible;
        public bool IsMusicGridVisible
        {
            get { return isMusicGridVisible; }
            set
            {
                isMusicGridVisible = value;
                OnPropertyChanged("IsMusicGridVisible");
            }
        }

        readonly RadioService _radioServices;


        /// <summary>
        /// Shown while a further page loads from scrolling; IsRadioProgressVisible covers the first
        /// page after a choice.
        /// </summary>
        bool isRadioContentProgressVisible;
        public bool IsRadioContentProgressVisible
        {
            get { return isRadioContentProgressVisible; }
            set { isRadioContentProgressVisible = value; OnPropertyChanged("IsRadioContentProgressVisible"); }
        }

        bool isRadioProgressVisible;
        public bool IsRadioProgressVisible
        {
            get { return isRadioProgressVisible; }
            set { isRadioProgressVisible = value; OnPropertyChanged("IsRadioProgressVisible"); }
        }

        /// <summary>
        /// Last constructed view model; the selection handlers and the view reach the shared state
        /// through it.
        /// </summary>
        public static TopicRadioViewModel Instance;

        /// <summary>
        /// Only sets up collections and commands; nothing is fetched until PopulateContainer runs
        /// or a selection is made.
        /// </summary>
        public TopicRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            MusicTopicCollection = new ObservableCollection<GenreContent>();
            TopicCollection = new ObservableCollection<TopicContent>();
            TopicRadios = new ObservableCollection<RadioContent>();
            Instance = this;
            _radioServices = radioServices;
            HideMusicTopicCommand = new RelayCommand(HideMusicTopic);
            TopicContentsListviewScrollCommand = new RelayCommand(TopicContentsListviewScrollChanged);
        }

        public async Task PopulateRadiosAsync(string permalink, int pageNo = 1)
        {
            // Without connectivity it only shows the network error and returns, leaving
            // TopicRadios and pagesCount untouched.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = System.Windows.Visibility.Visible;
                return;
            }
            // Captured before the await. If a new choice bumps loadGeneration meanwhile, the reply
            // belongs to the old topic and is dropped by the check below, before pagesCount or the
            // list change.
            int generation = loadGeneration;
            try
            {
                var root = await _radioServices.GetStationRadios(permalink, pageNo);
                if (generation != loadGeneration)
                    return;
                if (root.IsSuccess && root.Value != null)
                {
                    pagesCount = root.Value.Body.TotalPages;
                    List<RadioContent> rContent = new List<RadioContent>();

                    for (int iter = 0; iter < root.Value.Body.Content.Count; iter++)
                    {
                        RadioContent content = new RadioContent
                        {
                            Type = root.Value.Body.Content[iter].Type,
                            Permalink = root.Value.Body.Content[iter].Permalink,
                            Name = root.Value.Body.Content[iter].Name,
                            BaseLine = root.Value.Body.Content[iter].Baseline,
                            Description = root.Value.Body.Content[iter].Description,
                            Logo = root.Value.Body.Content[iter].Logo,
                            SmallLogo = root.Value.Body.Content[iter].SmallLogo,
                            Country = root.Value.Body.Content[iter].Country,
                            Timezone = root.Value.Body.Content[iter].Timezone,
                            Language = root.Value.Body.Content[iter].Language,
                            Web = root.Value.Body.Content[iter].Web,
                            TechRating = root.Value.Body.Content[iter].TechRating,
                        };
                        rContent.Add(content);
                    }
                    // For each station: the one whose permalink matches the helper's selectedRadio
                    // becomes the new selectedRadio. It is marked playing when radio playback is
                    // on, and not loaded when the play/pause button is disabled. Every other
                    // station is marked loaded and not playing. With no selected radio, only
                    // CurrentlyPlaying is cleared and IsLoaded keeps its default.
                    foreach (var rd in rContent)
                    {
                        if (radioHelper.selectedRadio != null)
                        {
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                radioHelper.selectedRadio = rd;
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    rd.CurrentlyPlaying = true;
                                }
                                if (!Settings.Default.Player.IsPlayPauseButtonEnabled)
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
                        else
                            rd.CurrentlyPlaying = false;

                        // Favourite status comes from a permalink match against the favourites
                        // list, not from object identity.
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                        {
                            rd.FavouriteStatus = true;
                        }
                        else
                        {
                            rd.FavouriteStatus = false;
                        }
                        // Stations are appended, so page 2 follows page 1; the selection handlers
                        // clear TopicRadios before loading page 1.
                        TopicRadios.Add(rd);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Acts only when the view's list is scrolled to the very bottom, stations are present,
        /// more pages remain and no page load is running. For example, with pagesCount 3 and
        /// currentlyDisplayedPage 1, the next bottom reach loads page 2 and the page becomes 2. The
        /// next loads page 3, after which 3 &lt; 3 fails and paging stops.
        /// </summary>
        private async void TopicContentsListviewScrollChanged(object obj)
        {
            try
            {
                if (obj is ScrollChangedEventArgs e && TopicRadios.Count != 0)
                {
                    var scroll = LibraryHelper.GetScroll(TopicRadioView.Instance.topicContentsListview);
                    if (scroll != null && e.VerticalOffset == scroll.ScrollableHeight && currentlyDisplayedPage < pagesCount && !isPageLoading)
                    {
                        // Set before the await and cleared in finally, so a failed load doesn't
                        // block later paging.
                        isPageLoading = true;
                        int generation = loadGeneration;
                        // A load that is dropped as stale or fails adds nothing, so the page
                        // number stays and the same page is requested on the next bottom reach.
                        int countBeforeLoad = TopicRadios.Count;
                        try
                        {
                            IsRadioContentProgressVisible = true;
                            await PopulateRadiosAsync(mySelectedItem.Permalink, currentlyDisplayedPage + 1);
                            IsRadioContentProgressVisible = false;
                            // Advances after the awaited load returns, only when that load added
                            // stations and no other topic or genre was chosen meanwhile.
                            if (generation == loadGeneration && TopicRadios.Count > countBeforeLoad)
                                currentlyDisplayedPage = currentlyDisplayedPage + 1;
                        }
                        finally
                        {
                            isPageLoading = false;
                        }
                    }
                }
            }
            catch (Exception exc) { }
        }
        /// <summary>
        /// Clears the backing field directly, since the setter ignores null. Choosing the same
        /// topic again then passes the setter's change check and reloads it. The view's list
        /// selection is reset as well.
        /// </summary>
        void HideMusicTopic(object obj)
        {
            IsMusicGridVisible = false;
            _selectedTopicItem = null;
            TopicRadioView.Instance.TopicListview.SelectedIndex = -1;
        }

        /// <summary>
        /// Appends one page of topics to TopicCollection without clearing it. On failure, the
        /// network error appears only when connectivity is gone; other failures leave the list as
        /// it was.
        /// </summary>
        public async Task PopulateContainer(int pageNo = 1)
        {
            try
            {
                var root = await _radioServices.GetTopicsRadios(pageNo);
                if (root.IsSuccess && root.Value != null)
                {
                    List<TopicContent> tContent = new List<TopicContent>();

                    for (int iter = 0; iter < root.Value.Body.Content.Count; iter++)
                    {
                        TopicContent content = new TopicContent
                        {
                            Type = root.Value.Body.Content[iter].Type,
                            Permalink = root.Value.Body.Content[iter].Permalink,
                            Name = root.Value.Body.Content[iter].Name,
                            ChildCount = root.Value.Body.Content[iter].ChildCount,
                            ProductCount = root.Value.Body.Content[iter].ProductCount,
                            Logo = root.Value.Body.Content[iter].Logo,
                        };
                        tContent.Add(content);
                    }
                    foreach (var tc in tContent)
                    {
                        TopicCollection.Add(tc);
                    }
                }
            }
            catch (Exception exp)
            {
                if (!LibraryHelper.IsInternetAvailable())
                {
                    LibraryContainer.Instance.RadioNetworkErrorVisibility = System.Windows.Visibility.Visible;
                }
            }
        }



        /// <summary>
        /// Same flow as PopulateContainer, but for music genres into MusicTopicCollection, which
        /// OnSelectedTopicItemChanged clears before calling.
        /// </summary>
        public async Task PopulateMusicContainer(int pageNo = 1)
        {
            try
            {
                var root = await _radioServices.GetMusicGenreRadios(pageNo);
                if (root.IsSuccess && root.Value != null)
                {
                    var musicTopicContent = new List<GenreContent>();

                    for (int iter = 0; iter < root.Value.Body.Content.Count; iter++)
                    {
                        GenreContent content = new GenreContent
                        {
                            Type = root.Value.Body.Content[iter].Type,
                            Permalink = root.Value.Body.Content[iter].Permalink,
                            Name = root.Value.Body.Content[iter].Name,
                            ChildCount = root.Value.Body.Content[iter].ChildCount,
                            ProductCount = root.Value.Body.Content[iter].ProductCount,
                            Logo = root.Value.Body.Content[iter].Logo,
                        };
                        musicTopicContent.Add(content);
                    }
                    foreach (var mc in musicTopicContent)
                    {
                        MusicTopicCollection.Add(mc);
                    }
                }
            }
            catch (Exception exp)
            {
                if (!LibraryHelper.IsInternetAvailable())
                {
                    LibraryContainer.Instance.RadioNetworkErrorVisibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public object _selectedMusicTopicItem = null;
        public object SelectedMusicTopicItem
        {
            get { return _selectedMusicTopicItem; }
            set
            {
                // Null and the current item are ignored. A cleared list selection keeps the
                // previous choice, and re-choosing the same genre doesn't reload.
                if (_selectedMusicTopicItem != value && value != null)
                {
                    _selectedMusicTopicItem = value;
                    OnPropertyChanged("SelectedMusicTopicItem");
                    OnSelectedMusicTopicItemChanged(value);
                }
            }
        }

        /// <summary>
        /// Starts a new generation before anything else, so an in-flight load for the previous
        /// choice is discarded. It then clears the stations and loads page 1 of the genre. The
        /// topic selection and music grid are left as they are.
        /// </summary>
        private async void OnSelectedMusicTopicItemChanged(object newValue)
        {
            Instance.currentlyDisplayedPage = 1;
            loadGeneration++;
            TopicRadios.Clear();
            GenreContent temp = (GenreContent)newValue;
            Instance.mySelectedItem = temp;
            SelectedTopic = temp.Name;

            IsRadioProgressVisible = true;
            await PopulateRadiosAsync(temp.Permalink, 1);
            IsRadioProgressVisible = false;
        }

        public object _selectedTopicItem = null;
        
        public object SelectedTopicItem
        {
            get { return _selectedTopicItem; }
            set
            {
                // Same rule as SelectedMusicTopicItem: null and repeats are ignored, and
                // HideMusicTopic clears the field so the same topic can be chosen again.
                if (_selectedTopicItem != value && value != null)
                {
                    _selectedTopicItem = value;
                    OnPropertyChanged("SelectedTopicItem");
                    OnSelectedTopicItemChanged(value);
                }
            }
        }


        /// <summary>
        /// The topic named "Music" also opens the genre grid, loading genres only when the grid
        /// wasn't already open; any other topic closes it. In both cases the topic's own stations
        /// are then loaded as page 1.
        /// </summary>
        private async void OnSelectedTopicItemChanged(object newValue)
        {
            Instance.currentlyDisplayedPage = 1;
            TopicContent temp = (TopicContent)newValue;
            Instance.mySelectedItem = temp;

            IsRadioProgressVisible = true;
            if (Instance.mySelectedItem.Name == "Music")
            {
                if (!IsMusicGridVisible)
                {
                    // Saved, then written back after the grid opens and the genre list loads, so
                    // any change to the stored topic index during those steps is undone. A stored
                    // -1 becomes 0.
                    int index = Settings.Default.Playlist.TopicSelectedIndex;
                    IsMusicGridVisible = true;
                    MusicTopicCollection.Clear();
                    await PopulateMusicContainer();
                    Settings.Default.Playlist.TopicSelectedIndex = index;
                    if (Settings.Default.Playlist.TopicSelectedIndex == -1)
                        Settings.Default.Playlist.TopicSelectedIndex = 0;
                }
            }
            else
                IsMusicGridVisible = false;
            
            SelectedTopic = Instance.mySelectedItem.Name;
            // Bumped only after the genre await. Stations that an earlier load adds during that
            // await are removed by the Clear below.
            loadGeneration++;
            TopicRadios.Clear();
            await PopulateRadiosAsync(mySelectedItem.Permalink, 1);
            IsRadioProgressVisible = false;
        }
    }

}

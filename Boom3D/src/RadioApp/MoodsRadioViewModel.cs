/*
 * Drives a mood browser with two lists: moods, and the stations of the chosen mood. Both are
 * filled from RadioService into observable collections. PopulateContainer appends a page of moods.
 * Setting SelectedMoodItem stores the MoodContent in moodName, shows its name, clears the station
 * list and loads station page 1 through PopulateRadiosAsync, which requests stations by the mood's
 * Permalink. A single scroll command loads further station pages when the station list reaches its
 * bottom, guarded by currentlyDisplayedPage, pagesCount and isPageLoading. Each station gets
 * playing, loaded and favourite flags from RadioHelper by Permalink.
 */
using Loc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Boom3D.Controls;
using Boom3D.Helpers;
using static Foundation.Core.Settings;
using Foundation.RadioApi;
using Foundation.Common;
using Foundation.Core.Services;
using Foundation.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.RadioApp
{
    public class MoodsRadioViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Total station pages for the current mood from the last accepted response. It is -1 until
        /// one arrives, which keeps scroll paging off.
        /// </summary>
        internal int pagesCount = -1;
        /// <summary>
        /// Last station page added for the current mood, set to 1 whenever a mood is selected.
        /// </summary>
        public int currentlyDisplayedPage = -1;
        /// <summary>
        /// Set while a scroll-triggered station page is awaited, so further bottom events do not
        /// request the same page twice.
        /// </summary>
        private bool isPageLoading;
        /// <summary>
        /// The selected mood. PopulateRadiosAsync requests its Permalink, then compares it after
        /// the await to drop responses for a mood that is no longer selected.
        /// </summary>
        public MoodContent moodName;

        //Actual RadioService
        private RadioHelper radioHelper;
        private readonly RadioService _radioServices;

        /// <summary>
        /// Points at the most recently constructed view model, through which moodName and
        /// currentlyDisplayedPage are read and written.
        /// </summary>
        public static MoodsRadioViewModel Instance;

        public ICommand MoodsContentsListviewScrollCommand { get; private set; }

        //Observable Collection of Moods and Radios
        public ObservableCollection<MoodContent> MoodsCollection { get; set; }
        public ObservableCollection<RadioContent> MoodRadios { get; set; }

        private bool isRadioContentProgressVisible = false;
        private bool isRadioSubContentProgressVisible = false;
        private bool isRadioProgressVisible = false;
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

        /// <summary>
        /// Takes RadioHelper from the service provider, creates both empty collections, becomes
        /// Instance and wires the station-list scroll command. No command pages the mood list
        /// itself.
        /// </summary>
        public MoodsRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            MoodsCollection = new ObservableCollection<MoodContent>();
            MoodRadios = new ObservableCollection<RadioContent>();
            Instance = this;
            _radioServices = radioServices;
            MoodsContentsListviewScrollCommand = new RelayCommand(MoodsContentsListviewScrollChanged);
        }
        /// <summary>
        /// Bound to the station list's scroll-changed event. It requests the next station page for
        /// the selected mood at the bottom of the list.
        /// </summary>
        private async void MoodsContentsListviewScrollChanged(object obj)
        {
            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;
            // Only a list that already holds stations is extended. An empty list, such as just
            // after a mood change clears it, triggers nothing.
            if (MoodRadios.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(MoodsRadioView.Instance.moodContentsListview);
                if (scrollViewer == null)
                {
                    return;
                }
                // The load starts only when the offset equals ScrollableHeight exactly. A list
                // shorter than the view gives 0 and 0, which also matches.
                if (e.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Example: with pagesCount 2 and page 1 shown, page 2 is requested. After
                    // that, 2 < 2 fails and paging stops.
                    if (currentlyDisplayedPage < pagesCount && !isPageLoading)
                    {
                        isPageLoading = true;
                        IsRadioContentProgressVisible = true;
                        // Comparing counts after the await advances the page only if stations were
                        // added. An offline check, a failure or a discarded stale page leaves it
                        // for a retry.
                        int countBeforeLoad = MoodRadios.Count;
                        await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                        IsRadioContentProgressVisible = false;
                        // Advanced after the await only when the page added stations.
                        if (MoodRadios.Count > countBeforeLoad)
                        {
                            currentlyDisplayedPage += 1;
                        }
                        // Cleared after the counter moves, so the next request asks for the
                        // following page.
                        isPageLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the localised placeholder until a mood is chosen, then the mood's name.
        /// </summary>
        private string selectedMood = LocStrings.MoodsText;
        public string SelectedMood
        {
            get => selectedMood;
            set
            {
                selectedMood = value;
                OnPropertyChanged(nameof(SelectedMood));
            }
        }

        //Populate Radios of the selected Mood
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            if (LibraryHelper.IsInternetAvailable() == false)
            {
                // Offline, the shared network-error overlay is shown and no request is made.
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }
            try
            {
                // Captured before the await. If another mood is picked while this request runs,
                // moodName holds a different object afterwards and the page is discarded. With no
                // mood chosen, reading Permalink throws and the catch below ends the load quietly.
                var requestedMood = Instance.moodName;
                var response = await _radioServices.GetStationRadios(requestedMood.Permalink, pageNo);
                if (Instance.moodName != requestedMood)
                    return;

                if (response.IsSuccess && response.Value != null)
                {
                    // Only a response for the still-selected mood sets the station page total.
                    pagesCount = response.Value.Body.TotalPages;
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

                    // Iterating through all content
                    foreach (var rd in ContentList)
                    {
                        //check if it is currently playing
                        if (radioHelper.selectedRadio != null)
                        {
                            // Each page builds new objects, so the helper's selected station is
                            // recognised by Permalink.
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                // The helper's selection is replaced with this list item, so both
                                // refer to the same object afterwards.
                                radioHelper.selectedRadio = rd;
                                //Check if this radio is currently playing
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    // Set true only while the settings report playback. Otherwise
                                    // CurrentlyPlaying keeps its default false.
                                    rd.CurrentlyPlaying = true;
                                }
                                //Check if the radio is already loaded
                                if (!Settings.Default.Player.IsPlayPauseButtonEnabled)
                                {
                                    // A disabled play/pause button marks the selected station as
                                    // still loading. Otherwise IsLoaded stays at its default true.
                                    rd.IsLoaded = false;
                                }
                            }
                            else
                            {
                                // Every other station is shown loaded and not playing.
                                rd.IsLoaded = true;
                                rd.CurrentlyPlaying = false;
                            }
                        }
                        else
                        {
                            // With no selected station, IsLoaded keeps its default true.
                            rd.CurrentlyPlaying = false;
                        }

                        // Checking if it is favourite
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                        {
                            // A station is a favourite when any entry in
                            // RadioHelper.FavouritesRadios has the same Permalink.
                            rd.FavouriteStatus = true;
                        }
                        else
                        {
                            rd.FavouriteStatus = false;
                        }
                        
                        //Adding Items to Observable Collection
                        MoodRadios.Add(rd);

                    }
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        //Populates Moods Page 
        public async Task PopulateContainer(int pageNo = 1)
        {
            if (LibraryHelper.IsInternetAvailable() == false)
            {
                // Offline, the overlay is shown and the mood list keeps its items.
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }
            try
            {
                // No page total is recorded from this response, since only the station list has a
                // scroll command.
                var response = await _radioServices.GetMoodsRadios(pageNo);
                if (response.IsSuccess && response.Value != null)
                {
                    // Temporary List
                    List<MoodContent> ContentList = new List<MoodContent>();
                    // Adding All Content To Temporary List
                    for (int i = 0; i < response.Value.Body.Content.Count; i++)
                    {
                        MoodContent content = new MoodContent
                        {
                            //Basic Details
                            Type = response.Value.Body.Content[i].Type,
                            Permalink = response.Value.Body.Content[i].Permalink,
                            Name = response.Value.Body.Content[i].Name,
                            //Additional Details
                            ChildCount = response.Value.Body.Content[i].ChildCount,
                            ProductCount = response.Value.Body.Content[i].ProductCount,
                            Logo = response.Value.Body.Content[i].Logo,
                        };

                        ContentList.Add(content);
                    }

                    // Adding Items to Observable Collection
                    foreach (var contentItem in ContentList)
                    {
                        // Moods reach the bound collection only after the whole page is copied, so
                        // an exception while copying adds none of them.
                        MoodsCollection.Add(contentItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Backing field of SelectedMoodItem. It holds the MoodContent last picked.
        /// </summary>
        public object _selectedMoodItem;
        public object SelectedMoodItem
        {
            get
            {
                return _selectedMoodItem;
            }
            set
            {
                // Null and the current item are ignored, so picking the same mood again does not
                // reload its stations.
                if (_selectedMoodItem != value && value != null)
                {
                    _selectedMoodItem = value;
                    OnPropertyChanged(nameof(SelectedMoodItem));
                    // Not awaited: the async void handler runs up to its first await before the
                    // setter returns.
                    OnSelectedMoodItemChanged(value);
                }
            }
        }

        private async void OnSelectedMoodItemChanged(object newValue)
        {
            MoodContent contentItem = (MoodContent)newValue;
            // The station page counter restarts at 1 for the new mood.
            Instance.currentlyDisplayedPage = 1;
            // Cleared before loading, so the new mood's first page is not appended after the
            // previous mood's stations.
            MoodRadios.Clear();

            // moodName must be set before PopulateRadiosAsync, which reads it for the request and
            // for the stale-response check.
            Instance.moodName = contentItem;

            SelectedMood = Instance.moodName.Name;

            IsRadioProgressVisible = true;
            await PopulateRadiosAsync(1);

            IsRadioProgressVisible = false;
            // Set to 1 again once the first page is in, so scroll paging for this mood continues
            // from page 2.
            Instance.currentlyDisplayedPage = 1;
        }


    }
}

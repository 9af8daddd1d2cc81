/*
 * Shows the radio stations for a chosen tag and pages in more as their list scrolls. Setting
 * SelectedTagItem to a new non-null item resets paging, clears tagRadios, takes the header text
 * from the item's name and loads page 1 behind IsRadioProgressVisible. PopulateRadiosAsync reads
 * searchName from the selected item through dynamic binding, fetches that page and drops the
 * response if the selection changed during the await. It then builds a RadioContent for each
 * station, syncs the playing and favourite flags with RadioHelper, and appends them. The scroll
 * command loads the next page and advances currentlyDisplayedPage only if stations were added.
 * Shared state is accessed through the static Instance, which the constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using Boom3D.Controls;
using System.Windows;
using System.Linq;
using Foundation.Core.Services;
using Foundation.Core;
using Boom3D.Helpers;

namespace Boom3D.RadioApp
{
    public class TagsRadioViewModel : NotifyPropertyChanged
    {
        public static TagsRadioViewModel Instance;
        /// <summary>
        /// The tag item currently being shown; it must expose searchName and name members, because
        /// both are read dynamically.
        /// </summary>
        public object mySelectedItem;
        RadioHelper radioHelper;
        private readonly RadioService _radioServices;
        private bool isRadioContentProgressVisible;
        private bool isRadioProgressVisible;
        public object _selectedTagItem;
        /// <summary>
        /// Placeholder header text until a tag is selected.
        /// </summary>
        private string selectedTag = Loc.LocStrings.TagsText;
        public System.Windows.Input.ICommand TagsContentsListviewScrollCommand { get; private set; }
        public string SelectedTag
        {
            get { return selectedTag; }
            set { selectedTag = value; OnPropertyChanged(nameof(SelectedTag)); }
        }
        public bool IsRadioContentProgressVisible
        {
            get { return isRadioContentProgressVisible; }
            set { isRadioContentProgressVisible = value; OnPropertyChanged(nameof(IsRadioContentProgressVisible)); }
        }
        public bool IsRadioProgressVisible
        {
            get { return isRadioProgressVisible; }
            set
            {
                isRadioProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioProgressVisible));
            }
        }
        public ObservableCollection<object> tagsCollection { get; set; }
        public ObservableCollection<RadioContent> tagRadios { get; set; }
        internal int pagesCount = -1;
        /// <summary>
        /// Stays -1 until a tag is selected, because OnSelectedTagItemChanged sets it to 1.
        /// </summary>
        public int currentlyDisplayedPage = -1;
        private bool isPageLoading;
        public TagsRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            tagsCollection = new ObservableCollection<object>();
            tagRadios = new ObservableCollection<RadioContent>();
            Instance = this;
            _radioServices = radioServices;
            this.TagsContentsListviewScrollCommand = new RelayCommand(this.TagsContentsListviewScrollChanged);
        }
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                // Captured before the await so the response can be matched against the selection
                // that requested it.
                object requestedItem = Instance.mySelectedItem;
                // Resolved at runtime; if the item lacks searchName, the binder exception is
                // caught below and nothing is loaded.
                string searchName = (string)((dynamic)Instance.mySelectedItem).searchName;

                var response = await _radioServices.GetTagRadios(searchName, pageNo);
                // Example: tag A is picked, then tag B before A's page returns. A's response
                // arrives while mySelectedItem is B and is discarded, instead of mixing A's
                // stations into B's freshly cleared list.
                if (!ReferenceEquals(requestedItem, Instance.mySelectedItem))
                    return;
                if (response.IsSuccess && response.Value != null)
                {
                    pagesCount = response.Value.Body.TotalPages;

                    List<RadioContent> newRadios = new List<RadioContent>();
                    // Unlike the spotlight list, every station is kept, whatever its monitoring
                    // state.
                    foreach (var item in response.Value.Body.Content)
                    {
                        RadioContent rc = new RadioContent()
                        {
                            Type = item.Type,
                            Permalink = item.Permalink,
                            Name = item.Name,
                            BaseLine = item.Baseline,
                            Description = item.Description,
                            Logo = item.Logo,
                            SmallLogo = item.SmallLogo,
                            Country = item.Country,
                            Timezone = item.Timezone,
                            Language = item.Language,
                            Web = item.Web,
                            TechRating = item.TechRating,
                        };
                        newRadios.Add(rc);
                    }

                    foreach (var rd in newRadios)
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
                                    rd.IsLoaded = false;
                            }
                            else
                            {
                                // Non-matching stations are marked loaded only when some station
                                // is selected; with no selection their IsLoaded is left as
                                // constructed.
                                rd.IsLoaded = true;
                                rd.CurrentlyPlaying = false;
                            }
                        }
                        else
                        {
                            rd.CurrentlyPlaying = false;
                        }

                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink)) { rd.FavouriteStatus = true; }
                        else { rd.FavouriteStatus = false; }

                        tagRadios.Add(rd);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        private async void TagsContentsListviewScrollChanged(object obj)
        {
            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;

            if (this.tagRadios.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(TagsRadioView.Instance.tagsContentsListview);
                if (scrollViewer == null)
                    return;

                // Same guard as the spotlight list: a pagesCount of -1 before any response, or
                // reaching the last page, stops further loads.
                if (e.VerticalOffset == scrollViewer.ScrollableHeight && currentlyDisplayedPage < pagesCount && !isPageLoading)
                {
                    isPageLoading = true;
                    IsRadioContentProgressVisible = true;
                    // A fetch that was offline, failed, was discarded or returned no stations adds
                    // nothing, so the same page is retried on the next scroll.
                    int countBeforeLoad = tagRadios.Count;

                    await PopulateRadiosAsync(currentlyDisplayedPage + 1);

                    IsRadioContentProgressVisible = false;
                    // Advanced only when the page added stations.
                    if (tagRadios.Count > countBeforeLoad)
                        currentlyDisplayedPage++;
                    isPageLoading = false;
                }
            }
        }
        public object SelectedTagItem
        {
            get => _selectedTagItem;
            set
            {
                // Nulls and re-selecting the current object are ignored, so neither clears or
                // reloads the list.
                if (_selectedTagItem != value && value != null)
                {
                    _selectedTagItem = value;
                    OnPropertyChanged(nameof(SelectedTagItem));
                    OnSelectedTagItemChanged(value);
                }
            }
        }
        /// <summary>
        /// Runs un-awaited from the setter, so the setter returns before page 1 arrives.
        /// </summary>
        async void OnSelectedTagItemChanged(object newValue)
        {
            // Reset before clearing, so scroll paging for the new tag resumes at page 2.
            Instance.currentlyDisplayedPage = 1;
            tagRadios.Clear();
            // Updated before the fetch so that any request still in flight for the previous tag
            // fails the ReferenceEquals check.
            Instance.mySelectedItem = newValue;
            SelectedTag = ((dynamic)Instance.mySelectedItem).name;

            IsRadioProgressVisible = true;
            // PopulateRadiosAsync catches its own exceptions, so the spinner is hidden even when
            // loading fails.
            await PopulateRadiosAsync(1);
            IsRadioProgressVisible = false;
        }
    }
}

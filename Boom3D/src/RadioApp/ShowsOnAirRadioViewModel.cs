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
    /// View model for the shows-on-air station list, loaded page by page on scroll. The newest
    /// instance is published through Instance.
    /// </summary>
    public class ShowsOnAirRadioViewModel : NotifyPropertyChanged
    {
        #region [ Declarations ]

        public static ShowsOnAirRadioViewModel Instance;
        private readonly RadioService _radioServices;
        public ICommand MasterListViewScrollCommand { get; private set; }

        private bool isRadioContentProgressVisible;
        private bool isRadioProgressVisible;
        
        private RadioHelper radioHelper;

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

        public ObservableCollection<RadioContent> ShowsOnAirRadios { get; set; }

        /// <summary>
        /// Last page appended to ShowsOnAirRadios. It starts at 1 because the first load is page 1.
        /// </summary>
        internal int currentlyDisplayedPage = -1;
        /// <summary>
        /// Stays -1 until a page loads, so 1 &lt; -1 blocks scroll loading before then.
        /// </summary>
        internal int pagesCount = -1;
        private bool isPageLoading;

        #endregion
        public ShowsOnAirRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            ShowsOnAirRadios = new ObservableCollection<RadioContent>();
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
            // Nothing is requested while the list is empty, that is, before the first page
            // arrives.
            if (ShowsOnAirRadios.Count != 0)
            {
                var scrollViewer = LibraryHelper.GetScroll(ShowsOnAirRadioView.Instance.MasterListview);
                if (scrollViewer == null)
                    return;
                // The offset must equal the scrollable height exactly, meaning the list is
                // scrolled fully to the bottom.
                if (s.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    // Example: with page 1 shown and pagesCount 2, page 2 is loaded. Then 2 < 2
                    // stops any further request.
                    if (currentlyDisplayedPage < pagesCount && !isPageLoading)
                    {
                        isPageLoading = true;
                        IsRadioContentProgressVisible = true;
                        int countBeforeLoad = ShowsOnAirRadios.Count;
                        await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                        IsRadioContentProgressVisible = false;
                        // Incremented after the awaited load returns, only when it added rows.
                        if (ShowsOnAirRadios.Count > countBeforeLoad)
                            currentlyDisplayedPage = currentlyDisplayedPage + 1;
                        isPageLoading = false;
                    }
                }
            }
        }



        /// <summary>
        /// To populate the ShowsOnAir radios onto ObservableCollection.
        /// </summary>
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            // When offline, the radio network error is shown and ShowsOnAirRadios is left
            // unchanged.
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                var showsOnAirRadioResult = await _radioServices.GetShowsOnAirrRadios(pageNo);
                if (showsOnAirRadioResult.IsSuccess && showsOnAirRadioResult.Value != null)
                {
                    // Every successful page overwrites the total, so the newest response sets the
                    // scroll limit.
                    pagesCount = showsOnAirRadioResult.Value.Body.TotalPages;

                    // Rows are built into this list first and added to ShowsOnAirRadios only after
                    // their playing and favourite flags are set.
                    var soonAirRadios = new System.Collections.Generic.List<RadioContent>();
                    for (int i = 0; i < showsOnAirRadioResult.Value.Body.Content.Count; i++)
                    {
                        RadioContent soonAirRadioContent = new RadioContent()
                        {
                            Type = showsOnAirRadioResult.Value.Body.Content[i].Type,
                            Permalink = showsOnAirRadioResult.Value.Body.Content[i].Permalink,
                            Name = showsOnAirRadioResult.Value.Body.Content[i].Name,
                            BaseLine = showsOnAirRadioResult.Value.Body.Content[i].Baseline,
                            Description = showsOnAirRadioResult.Value.Body.Content[i].Description,
                            Logo = showsOnAirRadioResult.Value.Body.Content[i].Logo,
                            SmallLogo = showsOnAirRadioResult.Value.Body.Content[i].SmallLogo,
                            Country = showsOnAirRadioResult.Value.Body.Content[i].Country,
                            Timezone = showsOnAirRadioResult.Value.Body.Content[i].Timezone,
                            Language = showsOnAirRadioResult.Value.Body.Content[i].Language,
                            Web = showsOnAirRadioResult.Value.Body.Content[i].Web,
                            TechRating = showsOnAirRadioResult.Value.Body.Content[i].TechRating
                        };
                        soonAirRadios.Add(soonAirRadioContent);
                    }

                    foreach (var rd in soonAirRadios)
                    {
                        // The selected radio is found by Permalink. selectedRadio is repointed to
                        // the new row so later state changes show in this list.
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
                            // With no selected radio, every row is shown as not playing.
                            rd.CurrentlyPlaying = false;
                        }

                        // The favourite flag is a snapshot of RadioHelper's favourites at load
                        // time, matched by Permalink.
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                            rd.FavouriteStatus = true;
                        else
                            rd.FavouriteStatus = false;

                        // Pages are appended, so earlier pages stay in the list.
                        ShowsOnAirRadios.Add(rd);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}

using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Boom3D.Controls;
using Boom3D.Helpers;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Featured stations, appended page by page to SpotlightRadios as the list is scrolled to its
    /// end. currentlyDisplayedPage is the last page requested and pagesCount is the total reported
    /// by the service.
    /// </summary>
    public class SpotlightRadioViewModel : NotifyPropertyChanged
    {
        public static SpotlightRadioViewModel Instance;
        private readonly RadioService _radioServices;
        private bool isRadioContentProgressVisible;
        private bool isRadioProgressVisible;
        RadioHelper radioHelper;

        public ObservableCollection<RadioContent> SpotlightRadios { get; set; }
        public System.Windows.Input.ICommand MasterListViewScrollCommand { get; private set; }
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

        public SpotlightRadioViewModel(RadioService radioServices)
        {
           
            radioHelper = ServiceProvider.Get<RadioHelper>();
            SpotlightRadios = new ObservableCollection<RadioContent>();
            Instance = this;
            _radioServices = radioServices;
            this.MasterListViewScrollCommand = new RelayCommand(this.MasterListViewScrollChanged);
          // This overrides the field initializer of -1, so page 1 counts as already shown and the
          // first scroll load asks for page 2.
          currentlyDisplayedPage = 1;
        }

        private async void MasterListViewScrollChanged(object obj)
        {
            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;

            if (this.SpotlightRadios.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(SpotlightRadioView.Instance.MasterListview);
                if (scrollViewer == null)
                    return;

                // A page loads only when the offset equals ScrollableHeight and more pages remain.
                // pagesCount stays -1 until a response succeeds, which blocks paging until then.
                if (e.VerticalOffset == scrollViewer.ScrollableHeight && currentlyDisplayedPage < pagesCount && !isPageLoading)
                {
                    isPageLoading = true;
                    IsRadioContentProgressVisible = true;

                    await PopulateRadiosAsync(currentlyDisplayedPage + 1);

                    IsRadioContentProgressVisible = false;
                    if (lastPageLoadSucceeded)
                        currentlyDisplayedPage++;
                    isPageLoading = false;
                }
            }
        }

        internal int currentlyDisplayedPage = -1;
        private bool isPageLoading;
        private bool lastPageLoadSucceeded;
        internal int pagesCount = -1;

        /// <summary>
        /// Appends to SpotlightRadios and never clears it. When offline it shows the network error
        /// and returns. Any failure is swallowed and adds nothing.
        /// </summary>
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            lastPageLoadSucceeded = false;
            if (!LibraryHelper.IsInternetAvailable())
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }

            try
            {
                var response = await _radioServices.GetSpotlightRadios(pageNo);
                if (response.IsSuccess && response.Value != null)
                {
                    // Refreshed from every successful page so the scroll check uses the latest
                    // total.
                    pagesCount = response.Value.Body.TotalPages;

                    List<RadioContent> newRadios = new List<RadioContent>();
                    foreach (var item in response.Value.Body.Content)
                    {
                        // Stations not reported as working are dropped, so a page may add fewer
                        // items than the service returned, or none.
                        if (item.Monitoring.IsWorking)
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
                    }

                    foreach (var rd in newRadios)
                    {
                        if (radioHelper.selectedRadio != null)
                        {
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                // Matched by Permalink. The helper is repointed at this new
                                // instance so it holds the item shown in this list.
                                radioHelper.selectedRadio = rd;

                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    rd.CurrentlyPlaying = true;
                                }

                                // A matching station is marked not loaded while the play/pause
                                // button is disabled.
                                if (!Settings.Default.Player.IsPlayPauseButtonEnabled)
                                    rd.IsLoaded = false;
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
                        rd.FavouriteStatus = radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink) ? true : false;
                        SpotlightRadios.Add(rd);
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

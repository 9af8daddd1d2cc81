using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Boom3D.Helpers;
using Boom3D.Controls;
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
    public class LocalRadioViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The constructor sets this to 1. Together with pagesCount, which is -1 until the first
        /// response, it gates scroll paging.
        /// </summary>
        internal int currentlyDisplayedPage = -1;
        internal int pagesCount = -1;
        private bool isLoadingPage = false;

        //Actual RadioService
        private RadioHelper radioHelper;
        private readonly RadioService _radioServices;
        public static LocalRadioViewModel Instance;

        public ICommand MasterListViewScrollCommand { get; private set; }

        // Observable Collection of Local Stations
        public ObservableCollection<RadioContent> LocalRadios { get; set; }

        private bool isRadioContentProgressVisible = false;
        public bool IsRadioContentProgressVisible
        {
            get => isRadioContentProgressVisible;
            set
            {
                isRadioContentProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioContentProgressVisible));
            }
        }

        private bool isRadioProgressVisible = false;
        public bool IsRadioProgressVisible
        {
            get => isRadioProgressVisible;
            set
            {
                isRadioProgressVisible = value;
                OnPropertyChanged(nameof(IsRadioProgressVisible));
            }
        }

        //Populate Local Stations
        public async Task PopulateRadiosAsync(int pageNo = 1)
        {
            if (LibraryHelper.IsInternetAvailable() == false)
            {
                LibraryContainer.Instance.RadioNetworkErrorVisibility = Visibility.Visible;
                return;
            }
            try
            {
                // Stations always come from the system's country code; only the page number
                // varies.
                var response = await _radioServices.GetLocalRadiosAsync(App.SystemCountryCode, pageNo);
                if (response.IsSuccess && response.Value != null)
                {
                    // Overwritten on each response, and scroll paging compares against it.
                    pagesCount = response.Value.Body.TotalPages;
                    // Temporary List
                    List<RadioContent> ContentList = new List<RadioContent>();

                    // Adding All Content To Temporary List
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

                    //Iterating through all radios
                    foreach (var rd in ContentList)
                    {
                        //check if it is currently playing
                        if (radioHelper.selectedRadio != null)
                        {
                            if (radioHelper.selectedRadio.Permalink == rd.Permalink)
                            {
                                // Replace the helper's reference so player state changes reach
                                // this list item.
                                radioHelper.selectedRadio = rd;
                                //Check if this radio is currently playing
                                if (Settings.Default.Radio.IsRadioPlaying)
                                {
                                    rd.CurrentlyPlaying = true;
                                }
                                //Check if the radio is already loaded
                                if (!Settings.Default.Player.IsPlayPauseButtonEnabled)
                                {
                                    rd.IsLoaded = false;
                                }
                            }
                            else
                            {
                                // Stations other than the selected one are reset to loaded and not
                                // playing.
                                rd.IsLoaded = true;
                                rd.CurrentlyPlaying = false;
                            }
                        }
                        else
                        {
                            rd.CurrentlyPlaying = false;
                        }
                        // checking if it is in favourite radios
                        if (radioHelper.FavouritesRadios.Any(p => p.Permalink == rd.Permalink))
                        {
                            // Matched by permalink against the helper's list, not read from the
                            // stored column.
                            rd.FavouriteStatus = true;
                        }
                        else
                        {
                            rd.FavouriteStatus = false;
                        }

                        // Adding Items to Observable Collection
                        LocalRadios.Add(rd);
                    }
                    return;
                }
            }

            catch (Exception)
            {
            }
        }


        public LocalRadioViewModel(RadioService radioServices)
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            LocalRadios = new ObservableCollection<RadioContent>();
            // The last constructed instance becomes the shared one.
            Instance = this;
            _radioServices = radioServices;
            MasterListViewScrollCommand = new RelayCommand(MasterListViewScrollChanged);
            currentlyDisplayedPage = 1;
        }
        private async void MasterListViewScrollChanged(object obj)
        {
            // The parameter must be ScrollChangedEventArgs, because e is read without a null
            // check.
            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;

            // No paging until the first page is in.
            if (LocalRadios.Count != 0)
            {
                ScrollViewer scrollViewer = LibraryHelper.GetScroll(LocalRadioView.Instance.MasterListview);
                if (scrollViewer == null)
                {
                    return;
                }
                // Only an exact bottom offset triggers the next page.
                if (e.VerticalOffset == scrollViewer.ScrollableHeight)
                {
                    if (currentlyDisplayedPage < pagesCount && !isLoadingPage)
                    {
                        isLoadingPage = true;
                        IsRadioContentProgressVisible = true;
                        int countBeforeLoad = LocalRadios.Count;
                        try
                        {
                            await PopulateRadiosAsync(currentlyDisplayedPage + 1);
                        }
                        finally
                        {
                            isLoadingPage = false;
                        }
                        IsRadioContentProgressVisible = false;
                        // Advanced after the await only when the page added stations.
                        if (LocalRadios.Count > countBeforeLoad)
                            currentlyDisplayedPage++;
                    }
                }
            }
        }

    }
}

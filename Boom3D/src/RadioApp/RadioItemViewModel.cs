/*
 * Supplies the per-station commands: toggling a station's favourite state in the favourites store,
 * and starting playback of a clicked station. FavouriteRadiosHandling is static, takes RadioHelper
 * from the service locator and reloads the helper's FavouritesRadios through the data access layer
 * after each add or remove. It then copies the selected radio's playing state onto the matching
 * favourites entry. PlayRadio selects the clicked row, closes an open search popup while recording
 * the search, and hands the stream returned by RadioHelper to the player.
 */
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.RadioApp.Data;
using Foundation.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Loc;

namespace Boom3D.RadioApp
{
    public class RadioItemViewModel : NotifyPropertyChanged
    {
        private RadioHelper radioHelper;
        #region [ Public Properties ]

        public static RadioItemViewModel Instance;
        public ICommand FavouriteHandlingCommand { get; set; }
        public ICommand PlayRadioCommand { get; set; }

        #endregion

        public RadioItemViewModel()
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
            Instance = this;
            FavouriteHandlingCommand = new RelayCommand(FavouriteHandling);
            PlayRadioCommand = new RelayCommand(PlayRadio);
        }


        /// <summary>
        /// The command parameter is cast directly to RadioContent.
        /// </summary>
        public void FavouriteHandling(object obj)
        {
            FavouriteRadiosHandling((RadioContent)obj);
        }



        /// <summary>
        /// To update the radio to DB on Favourite button clicked.
        /// </summary>
        public static void FavouriteRadiosHandling(RadioContent radio)
        {
            RadioHelper radioHelper = ServiceProvider.Get<RadioHelper>();
            // For a station that is not yet a favourite: mark it, store the row, reload the
            // favourites list, then copy the selected radio's playing flag onto its entry in the
            // reloaded list.
            if (radio.FavouriteStatus == false)
            {
                radio.FavouriteStatus = true;
                FavouriteRadiosDataAccess.Instance.AddRow(radio);

                FavouriteRadiosDataAccess.Instance.LoadFavouriteRadios(radioHelper.FavouritesRadios);

                if (radioHelper.selectedRadio != null)
                {
                    var addedRadio = radioHelper.FavouritesRadios.Where(r => r.Permalink == radioHelper.selectedRadio.Permalink).FirstOrDefault();
                    if (addedRadio != null || addedRadio != null)
                        addedRadio.CurrentlyPlaying = radioHelper.selectedRadio.CurrentlyPlaying;
                }
            }
            else
            {
                // Removing a custom radio needs confirmation. Any dialog result other than 0
                // returns before the favourite flag is cleared.
                if (radio.IsCustomRadio)
                {
                    DialogBox dialog = new DialogBox(LocStrings.DeletingCustomRadioMessage, DialogBoxButtons.PrimarySecondary, "");
                    int result = (int)dialog.ShowDialog();
                    if (result != 0)
                    { return; }
                }
                radio.FavouriteStatus = false;
                // Finds the stored favourite by Permalink, removes it and reloads. The loop breaks
                // right after the reload, which can change the collection being enumerated.
                // Entries passed before the match that share the selected radio's Permalink
                // receive its playing flag.
                foreach (var rad in radioHelper.FavouritesRadios)
                {
                    if (rad.Permalink == radio.Permalink)
                    {
                        FavouriteRadiosDataAccess.Instance.RemoveRow(rad);
                        FavouriteRadiosDataAccess.Instance.LoadFavouriteRadios(radioHelper.FavouritesRadios);
                        if (radioHelper.selectedRadio != null && radioHelper.selectedRadio.Permalink == rad.Permalink)
                            radioHelper.selectedRadio.FavouriteStatus = false;
                        break;
                    }
                    else if (radioHelper.selectedRadio != null)
                    {
                        if (rad.Permalink == radioHelper.selectedRadio.Permalink)
                        {
                            rad.CurrentlyPlaying = radioHelper.selectedRadio.CurrentlyPlaying;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// To play the radio on item click.
        /// </summary>
        private async void PlayRadio(object obj)
        {
            // The parameter is a two-element array holding the RadioContent and the clicked
            // ListViewItem. The item is marked selected before playback starts.
            object[] myParamArray = (object[])obj;

            ((ListBoxItem)((ListViewItem)myParamArray[1])).IsSelected = true;
            var selectedSearchRadio = (RadioContent)myParamArray[0];


            // Playing from the search popup clears and closes the popup and records the station
            // name in the radio search history.
            if (BoomPlayer.Instance.IsSearchPopupOpen)
            {
                BoomPlayer.Instance.SearchText = "";
                BoomPlayer.Instance.SearchPopupStaysOpen = false;
                BoomPlayer.Instance.IsSearchPopupOpen = false;

                //To insert radio into search history.
                RadioSearchHistoryDataAccess.Instance.AddRadioSearchHistory(selectedSearchRadio.Name, radioHelper.RadioSearchHistoryCollection);
            }
            // Set before the await, so the radio player is flagged open even if no stream is
            // returned.
            Settings.Default.Radio.IsRadioPlayerOpen = true;

            // On a null result the player is not called. Otherwise Item1 and Item2 are passed to
            // the player as the stream and its title.
            var urlDetails = await radioHelper.PlayTheRadio(selectedSearchRadio);
            if (urlDetails != null)
            {
                var playingRadio = urlDetails.Item1;
                var radioTitle = urlDetails.Item2;
                BoomPlayer.Instance.HandleRadioStreamOpen(playingRadio, radioTitle, true);
            }
        }


    }
}

using Foundation.Core;
using Foundation.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Radio state shared by the player, the library and the radio pages (one instance, bound as
    /// a singleton): the favourites, the search history, the selected station, station search and
    /// starting a station.
    /// </summary>
    public class RadioHelper
    {
        private readonly RadioService _radioService;

        public RadioHelper(RadioService radioService)
        {
            _radioService = radioService;
        }

        /// <summary>
        /// Filled from the favourites table by FavouriteRadiosDataAccess.LoadFavouriteRadios.
        /// </summary>
        public ObservableCollection<RadioContent> FavouritesRadios { get; } = new ObservableCollection<RadioContent>();

        public ObservableCollection<RadioSearchHistory> RadioSearchHistoryCollection { get; } = new ObservableCollection<RadioSearchHistory>();

        /// <summary>
        /// The station loaded in the player, or null.
        /// </summary>
        public RadioContent selectedRadio { get; set; }

        /// <summary>
        /// Appends one page of the stations whose name contains searchText, each marked as playing
        /// and favourite the way the radio pages mark theirs.
        /// </summary>
        public async Task PopulateRadiosAsync(ObservableCollection<RadioContent> radios, string searchText, int pageNo)
        {
            var result = await _radioService.GetSearchRadios(searchText, pageNo);
            if (!result.IsSuccess || result.Value.Body?.Content == null)
            {
                return;
            }
            foreach (var rd in result.Value.Body.Content)
            {
                if (selectedRadio != null && selectedRadio.Permalink == rd.Permalink)
                {
                    selectedRadio = rd;
                    rd.CurrentlyPlaying = Settings.Default.Radio.IsRadioPlaying;
                    rd.IsLoaded = Settings.Default.Player.IsPlayPauseButtonEnabled;
                }
                rd.FavouriteStatus = FavouritesRadios.Any(p => p.Permalink == rd.Permalink);
                radios.Add(rd);
            }
        }

        /// <summary>
        /// Makes radio the selected station, marked playing (with its favourites entry), and gives
        /// it with the address to stream: its own for a custom radio, the catalogue's otherwise.
        /// Null when the catalogue has no stream for it; the selection is then left as it was.
        /// </summary>
        public async Task<Tuple<RadioContent, string>> PlayTheRadio(RadioContent radio)
        {
            string url = radio.Permalink;
            if (!radio.IsCustomRadio)
            {
                var stream = await _radioService.GetStreamUrl(radio.Permalink);
                if (!stream.IsSuccess)
                {
                    return null;
                }
                url = stream.Value;
            }

            if (selectedRadio != null && selectedRadio.Permalink != radio.Permalink)
            {
                MarkPlaying(selectedRadio, false);
            }
            selectedRadio = radio;
            MarkPlaying(radio, true);
            return Tuple.Create(radio, url);
        }

        private void MarkPlaying(RadioContent radio, bool playing)
        {
            radio.CurrentlyPlaying = playing;
            foreach (var favourite in FavouritesRadios.Where(r => r.Permalink == radio.Permalink))
            {
                favourite.CurrentlyPlaying = playing;
            }
        }
    }
}

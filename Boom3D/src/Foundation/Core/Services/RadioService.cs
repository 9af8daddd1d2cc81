using Boom3D;
using Boom3D.RadioApp;
using Foundation.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Unity;

namespace Foundation.Core.Services
{
    /// <summary>
    /// Client of the radio catalogue. Every call asks for one page and returns the catalogue's
    /// envelope, or a failure when the catalogue refuses or can't be reached.
    /// </summary>
    public class RadioService
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly string _baseUrl;

        /// <summary>
        /// Calls the catalogue at Constants.RadioUrl.
        /// </summary>
        [InjectionConstructor]
        public RadioService() : this(Constants.RadioUrl)
        {
        }

        /// <summary>
        /// Calls the catalogue at baseUrl.
        /// </summary>
        public RadioService(string baseUrl)
        {
            _baseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
        }

        public Task<Result<Radios>> GetPopularRadios(int page) => GetAsync<Radios>("radios/popular", page);

        public Task<Result<Radios>> GetShowsOnAirrRadios(int page) => GetAsync<Radios>("radios/showsonair", page);

        public Task<Result<Radios>> GetSpecialSelectionRadios(int page) => GetAsync<Radios>("radios/specialselection", page);

        public Task<Result<Radios>> GetSpotlightRadios(int page) => GetAsync<Radios>("radios/spotlight", page);

        public Task<Result<Radios>> GetTagRadios(string searchName, int page) => GetAsync<Radios>("radios/tag?tag=" + Uri.EscapeDataString(searchName), page);

        public Task<Result<Radios>> GetLocalRadiosAsync(string countryCode, int page) => GetAsync<Radios>("radios/country/" + Uri.EscapeDataString(countryCode ?? ""), page);

        /// <summary>
        /// Stations of the category (genre, mood or topic) with this permalink.
        /// </summary>
        public Task<Result<Radios>> GetStationRadios(string permalink, int page) => GetAsync<Radios>("radios/category/" + Uri.EscapeDataString(permalink), page);

        /// <summary>
        /// Stations whose name contains searchText.
        /// </summary>
        public Task<Result<Radios>> GetSearchRadios(string searchText, int page) => GetAsync<Radios>("radios/search?q=" + Uri.EscapeDataString(searchText), page);

        public Task<Result<Countries>> GetCountries(int page) => GetAsync<Countries>("countries", page);

        public Task<Result<Moods>> GetMoodsRadios(int page) => GetAsync<Moods>("moods", page);

        public Task<Result<MusicGenre>> GetMusicGenreRadios(int page) => GetAsync<MusicGenre>("genres", page);

        public Task<Result<Topic>> GetTopicsRadios(int page) => GetAsync<Topic>("topics", page);

        /// <summary>
        /// The address of the station's first stream, or a failure when the catalogue has none.
        /// </summary>
        public async Task<Result<string>> GetStreamUrl(string permalink)
        {
            var result = await GetAsync<Streams>("stations/" + Uri.EscapeDataString(permalink) + "/streams", 1);
            var url = result.Value?.Body?.Content?.FirstOrDefault()?.Url;
            return string.IsNullOrEmpty(url) ? Result<string>.Failure(result.Error?.Code ?? 404, "No stream for " + permalink) : Result<string>.Success(url);
        }

        /// <summary>
        /// Fails with the HTTP status when the catalogue refuses (401 without a client id, 404 for
        /// an unknown country, category or tag), and with 0 when it can't be reached.
        /// </summary>
        private async Task<Result<T>> GetAsync<T>(string path, int page)
        {
            string url = $"{_baseUrl}{path}{(path.Contains('?') ? '&' : '?')}page={page}&client_id={Uri.EscapeDataString(Constants.RadioApiClientId)}";
            try
            {
                using var response = await _httpClient.GetAsync(url);
                string text = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode
                    ? Result<T>.Success(JsonConvert.DeserializeObject<T>(text))
                    : Result<T>.Failure((int)response.StatusCode, text);
            }
            catch (Exception ex)
            {
                return Result<T>.Failure(0, ex.Message, ex);
            }
        }

        private class Streams
        {
            public StreamBody Body { get; set; }
        }

        private class StreamBody
        {
            public List<StationStream> Content { get; set; }
        }

        private class StationStream
        {
            public string Url { get; set; }
        }
    }
}

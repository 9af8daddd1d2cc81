/*
 * RadioCatalogueTests run RadioService and RadioHelper against the in-process server that
 * VendorServerFixture starts for the "VendorServer" collection. The service is built on the
 * server's base address plus "Pillow/". The tests cover paging, filtering by country, genre and
 * tag, broken-stream flags, search marking, and playing. RadioFavouriteTests store favourites in a
 * temp database. They share the "Database" collection with the player tests because both set the
 * static DataAccess.DatabasePath.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Boom3D.Data;
using Boom3D.Helpers;
using Boom3D.RadioApp;
using Boom3D.RadioApp.Data;
using Foundation.Core.Services;
using Xunit;

namespace Boom3D.Tests
{
    /// <summary>
    /// RadioService and RadioHelper against the stand-in radio catalogue on 127.0.0.1.
    /// </summary>
    [Collection("VendorServer")]
    public class RadioCatalogueTests
    {
        private readonly VendorServerFixture _server;
        private readonly RadioService _service;

        public RadioCatalogueTests(VendorServerFixture server)
        {
            _server = server;
            _service = new RadioService(new Uri(server.BaseAddress, "Pillow/").ToString());
        }

        [Fact]
        public async Task ServiceTheProgramBuilds_ReachesTheServerThatBoom3DServerNames()
        {
            // The variable is process-wide, so its old value is kept and restored in finally.
            string before = Environment.GetEnvironmentVariable("BOOM3D_SERVER");
            Environment.SetEnvironmentVariable("BOOM3D_SERVER", _server.BaseAddress.ToString());
            try
            {
                // The service comes from ServiceProvider instead of _service, so this checks that
                // the program's own registration reads BOOM3D_SERVER.
                var popular = await ServiceProvider.Get<RadioService>().GetPopularRadios(1);

                Assert.True(popular.IsSuccess);
                Assert.Equal("neon-waves", popular.Value.Body.Content[0].Permalink);
            }
            finally
            {
                // Setting the variable back to null removes it again when it was not set before.
                Environment.SetEnvironmentVariable("BOOM3D_SERVER", before);
            }
        }

        [Fact]
        public async Task PopularRadios_ComePagedMostPopularFirst()
        {
            var first = await _service.GetPopularRadios(1);
            var last = await _service.GetPopularRadios(4);

            Assert.True(first.IsSuccess);
            // Four pages of ten results each.
            Assert.Equal(4, first.Value.Body.TotalPages);
            Assert.Equal(10, first.Value.Body.Content.Count);
            Assert.Equal("neon-waves", first.Value.Body.Content[0].Permalink);
            Assert.Equal("Classical around the clock", first.Value.Body.Content[0].Baseline);
            // The last page holds what remains after three full pages; with 34 results it would
            // hold 4.
            Assert.Equal(first.Value.Body.TotalResults - 30, last.Value.Body.Content.Count);
            // No station may appear on both pages.
            Assert.Empty(first.Value.Body.Content.Select(r => r.Permalink).Intersect(last.Value.Body.Content.Select(r => r.Permalink)));
        }

        [Fact]
        public async Task CountryAndGenre_GiveOnlyTheirStations()
        {
            var countries = await _service.GetCountries(1);
            // Single also asserts there is exactly one France and one Jazz in the first page of
            // listings.
            var france = countries.Value.Body.Content.Single(c => c.Name == "France");
            var genres = await _service.GetMusicGenreRadios(1);
            var jazz = genres.Value.Body.Content.Single(g => g.Name == "Jazz");

            var french = await _service.GetLocalRadiosAsync(france.CountryCode, 1);
            var jazzStations = await _service.GetStationRadios(jazz.Permalink, 1);

            // For the country the total is compared; for the genre, the first page's count. That
            // assumes all of the genre's stations fit on page 1.
            Assert.Equal(france.ProductCount, french.Value.Body.TotalResults);
            Assert.All(french.Value.Body.Content, r => Assert.Equal("FR", r.Country));
            Assert.Equal(jazz.ProductCount, jazzStations.Value.Body.Content.Count);
            Assert.All(jazzStations.Value.Body.Content, r => Assert.StartsWith("Jazz", r.Baseline));
        }

        [Fact]
        public async Task Spotlight_TellsBrokenStreamsApart()
        {
            var spotlight = await _service.GetSpotlightRadios(1);

            // A station whose Monitoring.IsWorking is false counts as broken; exactly one is
            // expected.
            var broken = spotlight.Value.Body.Content.Where(r => !r.Monitoring.IsWorking).Select(r => r.Permalink);
            Assert.Equal(new[] { "harbor-beat" }, broken);
        }

        [Fact]
        public async Task UnknownTag_Fails()
        {
            var known = await _service.GetTagRadios("talk/news", 1);
            var unknown = await _service.GetTagRadios("no-such-tag", 1);

            // A known tag returns its three stations.
            Assert.Equal(3, known.Value.Body.TotalResults);
            Assert.False(unknown.IsSuccess);
            // An unknown tag fails with code 404 and no value instead of an empty page.
            Assert.Equal(404, unknown.Error.Code);
            Assert.Null(unknown.Value);
        }

        [Fact]
        public async Task Search_FindsByNameAndMarksFavouritesAndTheSelectedStation()
        {
            var helper = new RadioHelper(_service);
            // Favourites and the selection are set up before the search so it can mark them.
            helper.FavouritesRadios.Add(new RadioContent { Permalink = "coral-beat" });
            helper.selectedRadio = new RadioContent { Permalink = "coral-air" };
            var found = new ObservableCollection<RadioContent>();

            // Results are added to the collection passed in.
            await helper.PopulateRadiosAsync(found, "coral", 1);

            Assert.Equal(5, found.Count);
            Assert.All(found, r => Assert.Contains("Coral", r.Name));
            // The found objects are new instances, so the favourite is recognised by Permalink
            // alone.
            Assert.Equal("coral-beat", found.Single(r => r.FavouriteStatus).Permalink);
            // The selection is replaced by the found instance with the same Permalink.
            Assert.Same(found.Single(r => r.Permalink == "coral-air"), helper.selectedRadio);
        }

        [Fact]
        public async Task PlayTheRadio_GivesTheStreamAndMovesThePlayingMark()
        {
            var helper = new RadioHelper(_service);
            var before = new RadioContent { Permalink = "quartz-fm", CurrentlyPlaying = true };
            var station = new RadioContent { Permalink = "lantern-radio", Name = "Lantern Radio" };
            helper.selectedRadio = before;

            var played = await helper.PlayTheRadio(station);
            // This call comes after the successful play, so its failure must leave the playing
            // mark and the selection on station.
            var unknown = await helper.PlayTheRadio(new RadioContent { Permalink = "no-such-station" });

            Assert.Same(station, played.Item1);
            // The stream address comes from the server under the Pillow path.
            Assert.EndsWith("/Pillow/streams/lantern-radio.wav", played.Item2);
            Assert.False(before.CurrentlyPlaying);
            // An unknown station yields a null result instead of a tuple.
            Assert.Null(unknown);
            Assert.True(station.CurrentlyPlaying);
            Assert.Same(station, helper.selectedRadio);
        }
    }

    /// <summary>
    /// Favourite stations kept through RadioHelper in a database file in a temp folder.
    /// </summary>
    [Collection("Database")]
    public class RadioFavouriteTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Boom3DRadioTests-" + Guid.NewGuid().ToString("N"));

        public RadioFavouriteTests()
        {
            // The file sits directly in the temp folder, which Dispose deletes.
            DataAccess.DatabasePath = Path.Combine(_folder, "Boom3D.sqlite");
            DataAccess.InitializeDatabase();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task CustomRadio_IsStoredAsFavouriteAndPlaysItsOwnAddress()
        {
            // The helper is resolved the way the program gets it, not built by hand.
            var helper = ServiceProvider.Get<RadioHelper>();
            // For a custom radio the Permalink holds the full stream address.
            var custom = new RadioContent { Name = "Own", Permalink = "http://127.0.0.1:1/own.mp3", IsCustomRadio = true, FavouriteStatus = true };

            FavouriteRadiosDataAccess.Instance.AddRow(custom);
            FavouriteRadiosDataAccess.Instance.LoadFavouriteRadios(helper.FavouritesRadios);
            var played = await helper.PlayTheRadio(custom);

            var listed = Assert.Single(helper.FavouritesRadios);
            // The listed favourite is a new object read back from the database.
            Assert.NotSame(custom, listed);
            Assert.True(listed.IsCustomRadio);
            // The playing mark lands on the listed copy, matched to custom by Permalink.
            Assert.True(listed.CurrentlyPlaying);
            // The custom radio plays its own address, without asking the server.
            Assert.Equal(custom.Permalink, played.Item2);
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Boom3D.Controls;
using Boom3D.Data;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Boom3D.RadioApp;
using Boom3D.RadioApp.Data;
using Foundation.Core;
using Xunit;

namespace Boom3D.Tests
{
    /// <summary>
    /// The data access classes against a fresh database file in a temp folder per test.
    /// </summary>
    [Collection("Database")]
    public class DataTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Boom3DDataTests-" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            DataAccess.DatabasePath = Path.Combine(_folder, "Boom 3D", "Boom3D.sqlite");
            DataAccess.InitializeDatabase();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static Collection<string> Bands(double first) =>
            new Collection<string>(Enumerable.Range(0, 31).Select(i => (first + i).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)).ToList());

        [Fact]
        public void InitializeDatabase_KeepsRowsWhenRunAgain()
        {
            new OutputDevicesDataAccess().Add(new OutputDevicesModel { Guid = "dev", OutputDeviceTypeId = "1" });

            DataAccess.InitializeDatabase();

            Assert.Equal("1", new OutputDevicesDataAccess().Get("dev").OutputDeviceTypeId);
            Assert.True(File.Exists(DataAccess.ConnectionString));
        }

        [Fact]
        public void OutputDevice_TypeIsStoredPerDeviceAndReplaced()
        {
            IDataProvider<OutputDevicesModel, int> devices = new OutputDevicesDataAccess();

            Assert.Null(devices.Get("{speaker}"));

            devices.Add(new OutputDevicesModel { Guid = "{speaker}", OutputDeviceTypeId = "0" });
            devices.Add(new OutputDevicesModel { Guid = "{headphones}", OutputDeviceTypeId = "2" });
            devices.Add(new OutputDevicesModel { Guid = "{speaker}", OutputDeviceTypeId = "1" });

            Assert.Equal("1", devices.Get("{speaker}").OutputDeviceTypeId);
            Assert.Equal("2", devices.Get("{headphones}").OutputDeviceTypeId);
        }

        [Fact]
        public void EqualizerPreset_SavedFirstRefusedTwiceAndReplaced()
        {
            var equalizer = EqualizerDataAccess.Instance;

            Assert.Equal(1, equalizer.AddRow(1025, "Rock", Bands(-3)));
            equalizer.IncrementCustomSortIndex("Rock");
            Assert.Equal(1, equalizer.AddRow(1026, "Jazz", Bands(1)));
            equalizer.IncrementCustomSortIndex("Jazz");
            // A taken title stores nothing, which is how the caller learns to ask.
            Assert.Equal(0, equalizer.AddRow(1027, "Rock", Bands(5)));

            var presets = DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer ORDER BY CustomSortIndex");
            Assert.Equal(new[] { "Jazz", "Rock" }, presets.Select(p => p.Title));
            var rock = presets[1];
            Assert.Equal(1025, rock.EQIndex);
            Assert.True(rock.IsChanged);
            Assert.Equal(Enumerable.Range(0, 31).Select(i => -3.0 + i), rock.Values);

            Assert.Equal(1, EqualizerDataAccess.UpdateValues("Rock", Bands(2.5)));
            Assert.Equal(0, EqualizerDataAccess.UpdateValues("Pop", Bands(2.5)));
            rock = DataAccess.GetDataByQuery<DropDownModel>("SELECT * FROM Equalizer WHERE Title = 'Rock'").Single();
            Assert.Equal(2.5, rock.S1);
            Assert.Equal(32.5, rock.S31);
        }

        [Fact]
        public void EqualizerPreset_ReorderedHiddenAndDeletedStaySoWhenLoadedAgain()
        {
            var equalizer = EqualizerDataAccess.Instance;
            foreach (var title in new[] { "Studio", "Car", "Night" })
            {
                equalizer.AddRow(1025, title, Bands(0));
                equalizer.IncrementCustomSortIndex(title);
            }

            // The edit list's copy: Night, Car, Studio, then the default and built-in presets.
            var presets = new DropDownItemsViewModel(false).EQPresets;
            presets.Move(2, 0);
            equalizer.UpdateCustomSortIndex(presets);
            var car = presets.Single(p => p.Title == "Car");
            car.IsHidden = true;
            equalizer.UpdateIsHidden(car.Title, car.IsHidden);
            Assert.Equal(1, equalizer.DeleteRow("Night"));

            var loaded = new DropDownItemsViewModel(false).EQPresets;
            Assert.Equal(new[] { "Studio", "Car", Constants.DefualtPresetTitle, "Music" }, loaded.Take(4).Select(p => p.Title));
            Assert.Equal(new[] { false, true, false }, loaded.Take(3).Select(p => p.IsHidden));
        }

        [Fact]
        public void AutomaticEQ_AddsAndUpdatesThePresetOfAnApplication()
        {
            var automaticEQ = AutomaticEQDataAccess.Instance;

            automaticEQ.AddRow(new AutomaticEQModel { ApplicationName = "Player", EQTitle = "Rock" });
            automaticEQ.UpdateRow(new AutomaticEQModel { ApplicationName = "Player", EQTitle = "Jazz" });
            automaticEQ.UpdateRow(new AutomaticEQModel { ApplicationName = "Browser", EQTitle = "Pop" });

            var pairs = automaticEQ.ReadData().ToDictionary(r => r.ApplicationName, r => r.EQTitle);
            Assert.Equal(2, pairs.Count);
            Assert.Equal("Jazz", pairs["Player"]);
            Assert.Equal("Pop", pairs["Browser"]);
        }

        private static PlaylistModel Song(string title, string album, string artist, string time, int day, string source = null) =>
            new PlaylistModel
            {
                Title = title, Album = album, Artist = artist, Time = time, Source = source ?? title + ".mp3",
                AddedTime = new DateTime(2024, 1, day), PlaylistContainer = ""
            };

        [Fact]
        public void LibrarySongs_ReadBackInEachSortOrder()
        {
            var library = PlaylistDataAccess.Instance;
            int first = library.AddRow(Song("Bravo", "Zulu", "Mike", "00:03:00", 2));
            int second = library.AddRow(Song("Alpha", "Yankee", "Oscar", "00:05:00", 1));
            library.AddRow(Song("Charlie", "Xray", "Kilo", "00:04:00", 3));

            Assert.True(first > 0);
            Assert.Equal(first + 1, second);

            string[] Read(int index)
            {
                Settings.Default.Playlist.SortPlaylistSelectedIndex = index;
                return library.ReadData().Select(s => s.Title).ToArray();
            }
            Assert.Equal(new[] { "Charlie", "Alpha", "Bravo" }, Read((int)OrderBy.Album));
            Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Read((int)OrderBy.Title));
            Assert.Equal(new[] { "Charlie", "Bravo", "Alpha" }, Read((int)OrderBy.Artist));
            Assert.Equal(new[] { "Alpha", "Charlie", "Bravo" }, Read((int)OrderBy.Time));
            Assert.Equal(new[] { "Charlie", "Bravo", "Alpha" }, Read((int)OrderBy.AddedTime));
            Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Read(99));
        }

        [Fact]
        public void LibrarySongs_SameFileListedOnceAndRemovedByTitleAndLocation()
        {
            var library = PlaylistDataAccess.Instance;
            library.AddRow(Song("Bravo", "Zulu", "Mike", "00:03:00", 2));
            library.AddRow(Song("Bravo", "Zulu", "Mike", "00:03:00", 2, "Bravo.mp3"));
            library.AddRow(Song("Alpha", "Yankee", "Oscar", "00:05:00", 1));
            var all = new ObservableCollection<PlaylistModel>();
            var unique = new ObservableCollection<PlaylistModel>();

            library.LoadAllSongsPlaylist(all, unique);

            Assert.Equal(3, all.Count);
            Assert.Equal(2, unique.Count);
            Assert.All(all, s => Assert.NotNull(s.AlbumArt));
            Assert.Equal(2, library.RemoveRow(all.First(s => s.Title == "Bravo")));
            Assert.Equal(1, library.DeleteAll());
        }

        [Fact]
        public void UserPlaylist_CreatedFilledReorderedRenamedAndDeleted()
        {
            var playlists = UserPlaylistDataAccess.Instance;
            Settings.Default.Playlist.MaxCustomPlaylistSortIndex = 0;
            foreach (var title in new[] { "Rock", "Jazz", "Pop" })
            {
                Assert.Equal(1, playlists.AddRow(title));
                Settings.Default.Playlist.MaxCustomPlaylistSortIndex += 1;
            }
            var collection = new ObservableCollection<LibraryItem>();
            string[] Titles()
            {
                playlists.AddUserPlaylistsToCollection(collection);
                return collection.Select(p => p.Title).ToArray();
            }
            Assert.Equal(new[] { "Rock", "Jazz", "Pop" }, Titles());
            Assert.All(collection, p => Assert.Equal(PageType.UserPlaylist, p.PageName));

            var song = Song("Bravo", "Zulu", "Mike", "00:03:00", 2);
            song.PlaylistContainer = "Rock$";
            song.Id = PlaylistDataAccess.Instance.AddRow(song);
            song.PlaylistContainer = "Rock$Jazz$";
            Assert.Equal(1, PlaylistDataAccess.UpdatePlaylistContainerValueInPlaylist(song));
            Settings.Default.Playlist.SortPlaylistSelectedIndex = (int)OrderBy.Title;
            Assert.Equal("Rock$Jazz$", PlaylistDataAccess.Instance.ReadData().Single().PlaylistContainer);

            playlists.UpdateCustomPlaylistSortIndexValues(0, 2, collection[0]);
            Assert.Equal(new[] { "Jazz", "Pop", "Rock" }, Titles());
            playlists.UpdateCustomPlaylistSortIndexValues(2, 0, collection[2]);
            Assert.Equal(new[] { "Rock", "Jazz", "Pop" }, Titles());

            Assert.Equal(1, playlists.RenamePlaylistInDatabase("Jazz", "Blues"));
            Assert.Equal(-1, playlists.RenamePlaylistInDatabase("Pop", null));

            var rock = collection[0];
            Assert.Equal(1, playlists.RemoveRow(rock.Title));
            Assert.Equal(2, playlists.UpdateCustomPlaylistSortIndexAfterDeletion(rock));
            Assert.Equal(new[] { "Blues", "Pop" }, Titles());
            Assert.Equal(new[] { 0, 1 }, collection.Select(p => p.CustomPlaylistSortIndex));
            Assert.Equal(2, Settings.Default.Playlist.MaxCustomPlaylistSortIndex);
        }

        [Fact]
        public void UpNext_ReadInQueueOrderAndRemovedOneById()
        {
            var upNext = UpNextPlaylistDataAccess.Instance;
            upNext.AddRow(new UpNextBoomPlaylistModel { Id = 7, Title = "Third", PlaylistIndex = 2 });
            upNext.AddRow(new UpNextBoomPlaylistModel { Id = 8, Title = "First", PlaylistIndex = 0 });
            upNext.AddRow(new UpNextBoomPlaylistModel { Id = 9, Title = "Second", PlaylistIndex = 1 });
            var queue = new ObservableCollection<UpNextBoomPlaylistModel>();

            upNext.LoadUpNextPlaylist(queue);
            Assert.Equal(new[] { "First", "Second", "Third" }, queue.Select(q => q.Title));

            Assert.Equal(1, upNext.RemoveRow(queue[1]));
            upNext.LoadUpNextPlaylist(queue);
            Assert.Equal(new[] { "First", "Third" }, queue.Select(q => q.Title));
            Assert.Equal(2, upNext.DeleteAllFromUpNext());
        }

        [Fact]
        public void FavouriteRadio_AddedOncePerStationAndRemoved()
        {
            var favourites = FavouriteRadiosDataAccess.Instance;
            var list = new ObservableCollection<RadioContent>();

            Assert.Equal(1, favourites.AddRow(new RadioContent { Permalink = "coral-beat", Name = "Coral Beat" }));
            Assert.Equal(1, favourites.AddRow(new RadioContent { Permalink = "own", Name = "Own", IsCustomRadio = true }));
            Assert.Equal(-1, favourites.AddRow("coral-beat"));
            Assert.ThrowsAny<SQLite.SQLiteException>(() => favourites.AddRow(new RadioContent { Permalink = "own" }));
            favourites.LoadFavouriteRadios(list);
            Assert.Equal(new[] { "coral-beat", "own" }, list.Select(r => r.Permalink).OrderBy(p => p));
            Assert.True(list.Single(r => r.Permalink == "own").IsCustomRadio);

            favourites.RemoveRow(list.First(r => r.Permalink == "coral-beat"));
            favourites.LoadFavouriteRadios(list);
            Assert.Equal("own", Assert.Single(list).Permalink);
        }

        [Fact]
        public void SearchHistory_KeepsEachTextOnceUntilCleared()
        {
            var songs = PlaylistSearchHistoryDataAccess.Instance;
            var songHistory = new ObservableCollection<PlaylistSearchHistory>();
            var radios = RadioSearchHistoryDataAccess.Instance;
            var radioHistory = new ObservableCollection<RadioSearchHistory>();
            songs.LoadPlaylistSearchHistory(songHistory);
            radios.LoadRadioSearchHistory(radioHistory);

            foreach (var text in new[] { "jazz", "rock", "jazz", "Jazz" })
            {
                songs.AddPlaylistSearchHistory(text, songHistory);
                radios.AddRadioSearchHistory(text, radioHistory);
            }

            Assert.Equal(new[] { "jazz", "rock", "Jazz" }, songHistory.Select(h => h.Title));
            Assert.Equal(new[] { "jazz", "rock", "Jazz" }, radioHistory.Select(h => h.Title));
            songs.ClearPlaylistSearchHisory();
            radios.ClearRadioSearchHisory();
            songs.LoadPlaylistSearchHistory(songHistory);
            radios.LoadRadioSearchHistory(radioHistory);
            Assert.Empty(songHistory);
            Assert.Empty(radioHistory);
        }
    }
}

/*
 * Playlist tests run each on a fresh SQLite file in its own temp folder, with the sort order reset
 * to title. Songs are added through PlaylistDataAccess, then LoadLibrary fills
 * PlaylistController's static library collections. LoadUserPlaylist and OrderPlaylist read those
 * collections. The order therefore matters: add rows, load, query, and load again after any change
 * to the database. The "Database" collection is shared with the radio favourite tests because both
 * set the static DataAccess.DatabasePath.
 */
using System;
using System.IO;
using System.Linq;
using Boom3D.Data;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Foundation.Core;
using Xunit;

namespace Boom3D.Tests
{
    /// <summary>
    /// The library as PlaylistController and the playlist view models keep it, on a fresh database
    /// in a temp folder per test. The library is loaded the way BoomPlayer loads it at start.
    /// </summary>
    [Collection("Database")]
    public class PlayerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Boom3DPlayerTests-" + Guid.NewGuid().ToString("N"));

        public PlayerTests()
        {
            // The path sits two folders down, in a folder whose name has a space. Dispose deletes
            // _folder without checking, so it relies on initialisation having created it.
            DataAccess.DatabasePath = Path.Combine(_folder, "Boom 3D", "Boom3D.sqlite");
            DataAccess.InitializeDatabase();
            // Settings.Default is static and one test switches it to time order, so each test sets
            // title order again.
            Settings.Default.Playlist.SortPlaylistSelectedIndex = (int)OrderBy.Title;
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static void AddSong(string title, string artist, string time, string playlist)
        {
            // A song's playlist is stored as the name followed by "$", or "" for none; "Road"
            // becomes "Road$". The tests expect "OffRoad$" and "Roadside$" not to count as "Road".
            PlaylistDataAccess.Instance.AddRow(new PlaylistModel
            {
                Title = title, Artist = artist, Album = "", Time = time, Source = title + ".mp3",
                AddedTime = DateTime.Now, PlaylistContainer = playlist == null ? "" : playlist + "$"
            });
        }

        /// <summary>
        /// Fills the static all-songs and unique-song collections from the database; needed after
        /// every write before querying.
        /// </summary>
        private static void LoadLibrary() =>
            PlaylistDataAccess.Instance.LoadAllSongsPlaylist(PlaylistController.AllSongsPlaylistItems, PlaylistController.UniquePlaylistItems);

        /// <summary>
        /// Comparing title arrays checks both membership and order.
        /// </summary>
        private static string[] Titles(System.Collections.Generic.IEnumerable<PlaylistModel> songs) => songs.Select(s => s.Title).ToArray();

        [Fact]
        public void UserPlaylist_ListsOnlyItsOwnSongsInTheChosenOrder()
        {
            AddSong("Charlie", "Kilo", "00:02:00", "Road");
            AddSong("Alpha", "Oscar", "00:05:00", "Road");
            AddSong("Bravo", "Mike", "00:04:00", "Gym");
            // Delta belongs to no playlist, so it appears only in the library.
            AddSong("Delta", "Lima", "00:03:00", null);
            LoadLibrary();

            // Title order puts Alpha before Charlie, though Charlie was added first; Bravo (Gym)
            // and Delta are left out.
            Assert.Equal(new[] { "Alpha", "Charlie" }, Titles(PlaylistController.LoadUserPlaylist("Road")));
            // LoadUserPlaylist returns the one shared UserPlaylistItems collection, refilled on
            // each call, so an earlier result changes with the next call.
            Assert.Same(PlaylistController.UserPlaylistItems, PlaylistController.LoadUserPlaylist("Gym"));
            Assert.Equal(new[] { "Bravo" }, Titles(PlaylistController.UserPlaylistItems));

            // The longest song first when sorted by time; the library itself is left in its order.
            Settings.Default.Playlist.SortPlaylistSelectedIndex = (int)OrderBy.Time;
            // Times of 5, 4, 3 and 2 minutes give Alpha, Bravo, Delta, Charlie, longest first.
            Assert.Equal(new[] { "Alpha", "Bravo", "Delta", "Charlie" }, Titles(PlaylistController.OrderPlaylist(PlaylistController.UniquePlaylistItems)));
            Assert.Equal(new[] { "Alpha", "Charlie" }, Titles(PlaylistController.LoadUserPlaylist("Road")));
        }

        [Fact]
        public void ClearedPlaylist_LosesItsSongsWhileTheLibraryKeepsThem()
        {
            AddSong("Alpha", "Oscar", "00:05:00", "Road");
            AddSong("Bravo", "Mike", "00:04:00", "Gym");
            AddSong("Charlie", "Kilo", "00:02:00", "OffRoad");
            LoadLibrary();

            // Clearing is expected to return 0. The library is reloaded so the collections reflect
            // the database after the clear.
            Assert.Equal(0, PlaylistController.DeleteSongsFromPlaylist("Road"));
            LoadLibrary();

            Assert.Empty(PlaylistController.LoadUserPlaylist("Road"));
            Assert.Equal(new[] { "Bravo" }, Titles(PlaylistController.LoadUserPlaylist("Gym")));
            // A playlist whose name ends with the cleared one keeps its songs.
            Assert.Equal(new[] { "Charlie" }, Titles(PlaylistController.LoadUserPlaylist("OffRoad")));
            // All three songs stay in the library, in the order they were added.
            Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Titles(PlaylistController.AllSongsPlaylistItems));
        }

        [Fact]
        public void RenamedPlaylist_KeepsItsSongsUnderTheNewTitle()
        {
            AddSong("Alpha", "Oscar", "00:05:00", "Road");
            AddSong("Bravo", "Mike", "00:04:00", "Roadside");
            AddSong("Charlie", "Kilo", "00:02:00", "OffRoad");
            LoadLibrary();

            // Only the exact name is renamed: Roadside and OffRoad contain "Road" and must keep
            // their names.
            new AllSongsPlaylistViewModel(null).RenamePlaylist("Road", "Drive");
            LoadLibrary();

            Assert.Equal(new[] { "Alpha" }, Titles(PlaylistController.LoadUserPlaylist("Drive")));
            Assert.Equal(new[] { "Bravo" }, Titles(PlaylistController.LoadUserPlaylist("Roadside")));
            Assert.Equal(new[] { "Charlie" }, Titles(PlaylistController.LoadUserPlaylist("OffRoad")));
            Assert.Empty(PlaylistController.LoadUserPlaylist("Road"));
        }

        [Fact]
        public void NewPlaylistId_MatchesNoPlaylistLoadedAfterADeletion()
        {
            // Three playlists are stored, then Road is removed, leaving Gym and Drive.
            foreach (var title in new[] { "Road", "Gym", "Drive" })
            {
                UserPlaylistDataAccess.Instance.AddRow(title);
            }
            UserPlaylistDataAccess.Instance.RemoveRow("Road");
            // Loaded and numbered as LibraryContainer.InitCollections does at start.
            UserPlaylistDataAccess.Instance.AddUserPlaylistsToCollection(PlaylistController.CustomPlaylists);

            // The new id has to differ from every id of the playlists loaded after the deletion.
            Assert.DoesNotContain(PlaylistController.NewCustomPlaylistId(), PlaylistController.CustomPlaylists.Select(p => p.Id));
        }
    }
}

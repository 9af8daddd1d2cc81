/*
 * Stores and reads the BoomPlaylist table of songs through one shared instance, using the
 * DataAccess helpers and direct SQLite connections. AddRow inserts a PlaylistModel and returns its
 * new row ID. ReadData picks an ORDER BY from the saved sort setting, and LoadAllSongsPlaylist
 * fills two caller-owned collections from that result: one with every row, one with duplicates
 * removed by BoomPlaylistModelComparer. The static methods write playback fields back to a row by
 * ID, and the two reset methods clear a flag on all rows, but only while settings say a playlist
 * is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Boom3D.Data;
using Boom3D.Helpers;
using Boom3D.Playlist.EqualityComparers;
using SQLite;
using System.Data;

namespace Boom3D.PlaylistApp.Data
{
    class PlaylistDataAccess : IDbTable
    {
        /// <summary>
        /// Shared instance; the private constructor below keeps other code from creating more.
        /// </summary>
        public static PlaylistDataAccess Instance = new PlaylistDataAccess();

        private PlaylistDataAccess() { }

        public int AddRow<T>(T item)
        {
            // Returns -1 when item is not a PlaylistModel, the new row ID when the insert added a
            // row, and 0 otherwise.
            var _item = item as PlaylistModel;
            if (_item == null) return -1;

            // LAST_INSERT_ROWID is tracked per connection, so this query must run on the same
            // connection as the Insert, after it.
            string query = "SELECT LAST_INSERT_ROWID() as ID";
            var connection = new SQLiteConnection(DataAccess.ConnectionString);
            // The Insert and the row-ID query share one transaction, which is committed before the
            // connection is closed and disposed.
            connection.BeginTransaction();
            var count = connection.Insert(_item);
            List<LastRowID> result = connection.Query<LastRowID>(query);
            connection.Commit();
            connection.Close();
            connection.Dispose();
            if (count > 0)
                return result[0].ID;
            return 0;
        }

        public void CreateTable()
        {
        }


        /// <summary>
        /// Copies songs from the older Playlist table into BoomPlaylist. Each entry is read again
        /// through LibraryHelper.GetAudioFileInfo, and only files loaded with ExceptionCode.None
        /// are inserted. As an async void method it returns to its caller at the first await, and
        /// the inserts and the table drop run afterwards.
        /// </summary>
        public async void MigratePlaylistData()
        {
            List<PlaylistModel> list = DataAccess.GetDataByQuery<PlaylistModel>($"SELECT Location FROM Playlist");
            // With a null result, the method returns before the DROP, so the old table is left in
            // place.
            if (list == null) return;

            foreach (var item in list)
            {
                PlaylistModel playlistItem = await LibraryHelper.GetAudioFileInfo(item.Source);
                if (playlistItem.Exception == ExceptionCode.None)
                {
                    // The ID from AddRow is written back onto the loaded model, so it is 0 when
                    // the insert added no row.
                    playlistItem.Id = AddRow(playlistItem);
                }
            }

            DataAccess.CUD($"DROP TABLE Playlist");
        }

        public void LoadAllSongsPlaylist(ICollection<PlaylistModel> AllSongsItems, ICollection<PlaylistModel> UniqueSongsItems)
        {
            // Both collections are cleared first, so they end up empty when ReadData returns null.
            AllSongsItems.Clear ();
            UniqueSongsItems.Clear();

            var items = ReadData();
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Missing album art is replaced with an empty array, so every loaded item has
                    // a non-null AlbumArt.
                    item.AlbumArt = item.AlbumArt != null ? item.AlbumArt : new byte[] { };
                    // The stored CurrentlyPlaying flag is discarded on load.
                    item.CurrentlyPlaying = false;

                    AllSongsItems.Add(item);
                }
            }

            

            // Distinct keeps the first of each group the comparer treats as equal, in
            // AllSongsItems order, so the unique list keeps the same sort.
            foreach (var item in AllSongsItems.Distinct(new BoomPlaylistModelComparer()))
            {
                UniqueSongsItems.Add(item);
            }
        }

        public List<PlaylistModel> ReadData()
        {
            string query;
            // The saved index is cast to OrderBy. Album, Title and Artist sort ascending, while
            // Time and AddedTime sort descending. Any other value falls back to Title.
            switch ((OrderBy)Foundation.Core.Settings.Default.Playlist.SortPlaylistSelectedIndex)
            {
                case OrderBy.Album:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY Album ASC";
                    break;
                case OrderBy.Title:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY Title ASC";
                    break;
                case OrderBy.Artist:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY Artist ASC";
                    break;
                case OrderBy.Time:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY Time DESC";
                    break;
                case OrderBy.AddedTime:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY AddedTime DESC";
                    break;
                default:
                    query = $"SELECT * FROM BoomPlaylist ORDER BY Title ASC";
                    break;
            }

            // The result may be null, which LoadAllSongsPlaylist checks.
            var reader = DataAccess.GetDataByQuery<PlaylistModel>(query);

            return reader;
        }

        public int RemoveRow<T>(T item)
        {
            var _item = item as PlaylistModel;
            // Matches on both Title and the Location column, so every row sharing both values is
            // removed. Returns the count from CUD.
            return DataAccess.CUD($"DELETE FROM BoomPlaylist WHERE Title = ? AND Location = ?", _item.Title, _item.Source);
        }

        public int DeleteAll()
        {

            var connection = new SQLiteConnection(DataAccess.ConnectionString);
            // Waits up to five seconds on a busy database before failing. Returns the number of
            // PlaylistModel rows deleted.
            connection.BusyTimeout = System.TimeSpan.FromSeconds(5);
            var returned = connection.DeleteAll<PlaylistModel>();
            connection.Close ();
            connection.Dispose ();
            return returned;
        }

        /// <summary>
        /// Makes no change and returns 0.
        /// </summary>
        public int UpdateRow<T>(T item)
        {
            return 0;
        }

        /// <summary>
        /// The explicit IDbTable variant returns null; the public ReadData returns typed rows
        /// instead.
        /// </summary>
        IDataReader IDbTable.ReadData()
        {
            return null;
        }


        #region For UserPlaylist

        /// <summary>
        /// Updates the IsNextFrom value of the song in the playlist table.
        /// </summary>
        public static void UpdateIsNextFromValueInPlaylist(PlaylistModel item)
        {
            if (item == null) return;

            DataAccess.CUD($"Update BoomPlaylist set IsNextFrom = ? where ID = ?", item.IsNextFrom, item.Id);
        }

        public static void UpdateCurrentlyPlayingValueInPlaylist(PlaylistModel item)
        {
            if (item == null) return;

            // Writes only the CurrentlyPlaying flag of the row whose ID equals item.Id.
            DataAccess.CUD($"Update BoomPlaylist set CurrentlyPlaying = ? where ID = ?", item.CurrentlyPlaying, item.Id);
        }

        public static void UpdatePlayingSongValuesInPlaylist(PlaylistModel item)
        {
            if (item == null) return;

            // All four playback fields are written in one statement, so they change together for
            // the row with item.Id.
            string query = $"Update BoomPlaylist set " +
                $"CurrentlyPlaying = ? , " +
                $"PlayCount = ? , " +
                $"LastPlayedTime = ? , " +
                $"IsNextFrom = ? where ID = ?";

            DataAccess.CUD(query, item.CurrentlyPlaying, item.PlayCount, item.LastPlayedTime, item.IsNextFrom, item.Id);
        }

        /// <summary>
        /// Returns -1 for a null item, otherwise the CUD count. When UpdateCurrentlyPlaying is
        /// true, the playing flag is written in the same statement as PlaylistContainer.
        /// </summary>
        public static int UpdatePlaylistContainerValueInPlaylist(PlaylistModel item, bool UpdateCurrentlyPlaying = false)
        {
            if (item == null) return -1;

            string query;

            if (UpdateCurrentlyPlaying)
            {
                query = $"Update BoomPlaylist set PlaylistContainer= ? , CurrentlyPlaying = ? where ID = ?";
                return DataAccess.CUD(query, item.PlaylistContainer, item.CurrentlyPlaying, item.Id);
            }
            else
            {
                query = $"Update BoomPlaylist set PlaylistContainer= ? where ID = ?";
                return DataAccess.CUD(query, item.PlaylistContainer, item.Id);
            }
        }

        public static void ResetIsNextFromStatus()
        {
            // With no playlist selected in settings, nothing is written.
            if (Foundation.Core.Settings.Default.Playlist.IsPlaylistSelected == true)
            {
                DataAccess.CUD($"Update BoomPlaylist set IsNextFrom = ?", false);
            }
        }

        public static void ResetCurrentlyPlayingStatus()
        {
            if (Foundation.Core.Settings.Default.Playlist.IsPlaylistSelected == true)
            {
                DataAccess.CUD($"Update BoomPlaylist set CurrentlyPlaying = ?", false);
            }
        }
        #endregion
    }
}

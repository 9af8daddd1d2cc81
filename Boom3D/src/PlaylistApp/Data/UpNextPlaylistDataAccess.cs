/*
 * Persists the up-next queue in the UpNextPlaylist table through one shared instance, reading rows
 * back in ascending PlaylistIndex order. LoadUpNextPlaylist replaces a caller-owned collection
 * with that list. RemoveRow deletes one entry by ID, and DeleteAllFromUpNext empties the queue.
 */
using System.Collections.Generic;
using System.Data;
using Boom3D.Data;
using SQLite;

namespace Boom3D.PlaylistApp.Data
{
    class UpNextPlaylistDataAccess : IDbTable
    {
        public static UpNextPlaylistDataAccess Instance = new UpNextPlaylistDataAccess();

        private UpNextPlaylistDataAccess() { }
        public int AddRow<T>(T item)
        {
            // Returns -1 when item is not an UpNextBoomPlaylistModel, otherwise the row count
            // Insert reports.
            var _item = item as UpNextBoomPlaylistModel;
            if (_item == null) return -1;

            var connection = new SQLiteConnection(DataAccess.ConnectionString);
            var count = connection.Insert(_item);
            connection.Close();
            connection.Dispose();
            return count;
        }

        public void CreateTable()
        {
        }

        public List<UpNextBoomPlaylistModel> ReadData()
        {
            var collection = DataAccess.GetDataByQuery<UpNextBoomPlaylistModel>($"SELECT * FROM UpNextPlaylist ORDER BY PlaylistIndex ASC");

            return collection;
        }

        public void LoadUpNextPlaylist(ICollection<UpNextBoomPlaylistModel> collection)
        {
            // Cleared first, so a null read leaves the collection empty.
            collection.Clear();
            var items = ReadData();
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Null album art becomes an empty array, as in the all-songs load.
                    item.AlbumArt = item.AlbumArt != null ? item.AlbumArt : new byte[] { };
                    collection.Add(item);
                }
            }
        }


        public int RemoveRow<T>(T item)
        {
            var _item = item as UpNextBoomPlaylistModel;
            if (_item == null) return -1;
            // Only the row with this Id is deleted; other queue rows keep their PlaylistIndex
            // values.
            return DataAccess.CUD($"DELETE FROM UpNextPlaylist WHERE ID = ?", _item.Id);
        }

        public int DeleteAllFromUpNext()
        {
            return DataAccess.CUD($"DELETE FROM UpNextPlaylist");
        }

        /// <summary>
        /// Makes no change and returns 0.
        /// </summary>
        public int UpdateRow<T>(T item)
        {
            return 0;
        }

        IDataReader IDbTable.ReadData()
        {
            return null;
        }
    }


}

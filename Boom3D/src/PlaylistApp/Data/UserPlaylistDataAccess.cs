/*
 * Manages user-created playlists stored as LibraryItem rows in the UserPlaylist table, identified
 * by Title and ordered by CustomPlaylistSortIndex. A new playlist takes the current
 * MaxCustomPlaylistSortIndex from settings as its position. AddUserPlaylistsToCollection tags each
 * row as a user playlist before adding it to the caller's collection. The two index-update methods
 * shift the rows between the affected positions, and the deletion variant also lowers the stored
 * maximum by one.
 */
using Foundation.Core;
using System.Collections.Generic;
using System.Data;
using Boom3D.Data;

namespace Boom3D.PlaylistApp.Data
{
    class UserPlaylistDataAccess : IDbTable
    {
        public static UserPlaylistDataAccess Instance = new UserPlaylistDataAccess();

        private UserPlaylistDataAccess() { }
        public int AddRow<T>(T item)
        {
            string title;
            title = item as string;
            if (title == null) return -1;

            // The index is read from settings as it stands; this method does not raise
            // MaxCustomPlaylistSortIndex.
            var userPlaylist = new Boom3D.RadioApp.LibraryItem { Title = title, CustomPlaylistSortIndex = Settings.Default.Playlist.MaxCustomPlaylistSortIndex  };
            var connection = new SQLite.SQLiteConnection(DataAccess.ConnectionString);
            var count = connection.Insert(userPlaylist);
            connection.Close();
            connection.Dispose();
            return count;
        }

        public void CreateTable()
        {
        }

        public List<Boom3D.RadioApp.LibraryItem> ReadData()
        {
            var collection = DataAccess.GetDataByQuery<Boom3D.RadioApp.LibraryItem>($"SELECT * FROM UserPlaylist ORDER BY CustomPlaylistSortIndex");

            return collection;
        }

        public void AddUserPlaylistsToCollection(ICollection<Boom3D.RadioApp.LibraryItem> collection)
        {
            collection.Clear();
            var allItems = ReadData();
            if (allItems != null)
            {
                foreach (var item in allItems)
                {
                    item.Type  = Boom3D.RadioApp.LibraryType.UserPlaylist;
                    item.PageName = Boom3D.RadioApp.PageType.UserPlaylist;
                    collection.Add(item);
                }
            }
        }

        public int RemoveRow<T>(T item)
        {
            var _item = item as string;
            if (_item == null) return -1;
            // Deletes every row with this title. The other rows' indexes are shifted only by
            // UpdateCustomPlaylistSortIndexAfterDeletion.
            return DataAccess.CUD($"DELETE FROM UserPlaylist WHERE Title = ?", _item);
        }

        public int UpdateRow<T>(T item)
        {
            return 0;
        }

        public int RenamePlaylistInDatabase(string oldPlaylistName,string newPlaylistName)
        {
            // Returns -1 if either name is null. Otherwise every row titled oldPlaylistName is
            // renamed, and the count is returned.
            if (newPlaylistName == null || oldPlaylistName == null) return -1;

            string query = $"Update UserPlaylist set Title = ? WHERE Title = ?";
            return DataAccess.CUD(query,newPlaylistName,oldPlaylistName);
        }

        IDataReader IDbTable.ReadData()
        {
            return null;
        }

        public int UpdateCustomPlaylistSortIndexValues(int oldIndex, int newIndex, Boom3D.RadioApp.LibraryItem item)
        {
            string query = "";
            object [] ints = new object[] { };
            // Moving down (newIndex greater), rows in (old, new] are decremented. Otherwise rows
            // in [new, old) are incremented, and for equal indexes that range is empty. Example:
            // moving 1 to 3 turns 2 and 3 into 1 and 2, then the item takes 3.
            if (newIndex > oldIndex)
            {
                query = "UPDATE UserPlaylist SET CustomPlaylistSortIndex = CustomPlaylistSortIndex - 1 WHERE CustomPlaylistSortIndex > ? AND CustomPlaylistSortIndex <= ?";
                ints = new object[] { oldIndex, newIndex };
            }
            else 
            {
                query = "UPDATE  UserPlaylist SET CustomPlaylistSortIndex = CustomPlaylistSortIndex + 1 WHERE CustomPlaylistSortIndex >= ? AND CustomPlaylistSortIndex < ?";
                ints = new object[] { newIndex, oldIndex };
            }

            DataAccess.CUD(query, ints);

            // Neither shift range includes oldIndex, so the moved row is untouched until this
            // statement sets it by title. The return value is this statement's count.
            string query2 = "UPDATE  UserPlaylist SET CustomPlaylistSortIndex = ? WHERE Title = ?";
            ints = new object[] {newIndex ,item.Title};
            return DataAccess.CUD(query2,ints);
        }
        
        public int UpdateCustomPlaylistSortIndexAfterDeletion (Boom3D.RadioApp.LibraryItem item)
        {
            // Closes the gap left by the deleted item: from 0..4, deleting 2 leaves 0,1,3,4, which
            // become 0,1,2,3. Returns only this shift's row count.
            string query = "Update UserPlaylist SET CustomPlaylistSortIndex = CustomPlaylistSortIndex - 1 WHERE CustomPlaylistSortIndex > ?;";
            object[] ints = new object[] { item.CustomPlaylistSortIndex };
            var value = DataAccess.CUD(query, ints);

            Settings.Default.Playlist.MaxCustomPlaylistSortIndex = Settings.Default.Playlist.MaxCustomPlaylistSortIndex - 1;

            return value;
        }
    }
}

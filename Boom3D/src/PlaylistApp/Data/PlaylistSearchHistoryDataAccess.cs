/*
 * Keeps playlist search history in the PlaylistSearchHistory table and mirrors it into a
 * caller-owned collection through one shared instance. AddPlaylistSearchHistory checks the
 * collection for an identical title, inserts only new text, then reloads the whole collection from
 * the table. ClearPlaylistSearchHisory empties only the table.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Boom3D.Data;

namespace Boom3D.PlaylistApp.Data
{
    class PlaylistSearchHistoryDataAccess : IDbTable
    {
        public static PlaylistSearchHistoryDataAccess Instance = new PlaylistSearchHistoryDataAccess();

        private PlaylistSearchHistoryDataAccess() { }
        public int AddRow<T>(T item)
        {
            // Only a string is accepted and wrapped as a PlaylistSearchHistory row. Returns -1 for
            // anything else, and 0 after the insert whatever count it reports.
            var _item = item as string;
            if (_item == null) return -1;

            var PShistory = new PlaylistSearchHistory { Title = _item };
            var connection = new SQLite.SQLiteConnection(DataAccess.ConnectionString);
            var count = connection.Insert(PShistory);
            connection.Close();
            connection.Dispose();
            return 0;
        }

        public void CreateTable()
        {
        }

        public List<PlaylistSearchHistory> ReadData()
        {
            var entries = DataAccess.GetDataByQuery<PlaylistSearchHistory>($"SELECT * FROM PlaylistSearchHistory");

            return entries;
        }

        /// <summary>
        /// Makes no change and returns 0.
        /// </summary>
        public int RemoveRow<T>(T item)
        {
            return 0;
        }
        public int UpdateRow<T>(T item)
        {
            return 0;
        }

        IDataReader IDbTable.ReadData()
        {
            return null;
        }


        public void LoadPlaylistSearchHistory(ICollection<PlaylistSearchHistory> collection)
        {
            // Cleared first, so a null read leaves it empty.
            collection.Clear();
            var history = ReadData();
            if (history != null)
            {
                foreach (var item in history)
                {
                    collection.Add(item);
                }
            }
        }

        public void AddPlaylistSearchHistory(string SearchText, ICollection<PlaylistSearchHistory> collection)
        {
            // The check is against the collection, not the table, and == is case-sensitive: after
            // "Rock" is loaded, adding "Rock" does nothing while "rock" is inserted.
            var result = collection.Where(i => i.Title == SearchText).FirstOrDefault();
            if (result != null)
            {
                //No need to add to database, just return.
                return;
            }

            AddRow(SearchText);
            // Reloading puts the new row into the collection in the table's order.
            LoadPlaylistSearchHistory(collection);
        }
        public void ClearPlaylistSearchHisory()
        {
            // Collections already loaded keep their entries until LoadPlaylistSearchHistory runs
            // again.
            DataAccess.CUD($"DELETE FROM PlaylistSearchHistory");
        }
    }
}

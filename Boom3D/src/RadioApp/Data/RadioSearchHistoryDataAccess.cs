/*
 * Singleton store for radio search texts. Each new search string is wrapped in a
 * RadioSearchHistory row and inserted, the whole table can be read back into a caller's
 * collection, and one DELETE empties the table. AddRadioSearchHistory ties these together: it
 * skips text already in the collection, and otherwise inserts the text and reloads the collection
 * so it matches the table.
 */
using Boom3D.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Boom3D.RadioApp.Data
{
    internal class RadioSearchHistoryDataAccess : IDbTable
    {
        private RadioSearchHistoryDataAccess() { }

        public static RadioSearchHistoryDataAccess Instance = new RadioSearchHistoryDataAccess();

        public int AddRow<T>(T item)
        {
            // Only strings are accepted; any other type returns -1 without touching the database.
            if (!(item is string tv))
            {
                return -1;
            }
            RadioSearchHistory search = new RadioSearchHistory() { Title = tv };
            var database = new SQLite.SQLiteConnection(DataAccess.ConnectionString, true);
            database.Insert(search);

            database.Close();
            database.Dispose();
            return 0;
        }

        public void CreateTable()
        {
        }

        public List<RadioSearchHistory> ReadData()
        {
            string QUERY = "SELECT * FROM RadioSearchHistory";
            var tvs = DataAccess.GetDataByQuery<RadioSearchHistory>(QUERY);
            return tvs;
        }

        public int RemoveRow<T>(T item)
        {
            return 0;
        }

        public int UpdateRow<T>(T item)
        {
            return 0;
        }

        public void LoadRadioSearchHistory(ICollection<RadioSearchHistory> collection)
        {
            // Cleared before reading, so a null result leaves the collection empty.
            collection.Clear();
            var tvs = ReadData();
            if (tvs != null)
            {
                foreach (RadioSearchHistory tv in tvs)
                {
                    collection.Add(tv);
                }
            }
        }

        public void AddRadioSearchHistory(string SearchText, ICollection<RadioSearchHistory> collection)
        {
            // The duplicate check runs against the in-memory collection with exact, case-sensitive
            // matching, so "Jazz" and "jazz" are both stored.
            var item = collection.Where(i => i.Title == SearchText).FirstOrDefault();
            if (item != null)
            {
                return;
            }
            AddRow(SearchText);
            LoadRadioSearchHistory(collection);
        }

        public void ClearRadioSearchHisory()
        {
            string query = "DELETE FROM RadioSearchHistory";
            // Removes every row, but no collection is updated here, so callers must reload to
            // reflect it.
            DataAccess.CUD(query);
        }

        IDataReader IDbTable.ReadData()
        {
            throw new NotImplementedException();
        }
    }
}

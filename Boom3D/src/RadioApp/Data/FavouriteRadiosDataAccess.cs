/*
 * Singleton data access for favourite radio stations. AddRow and RemoveRow each open their own
 * SQLite connection, insert or delete one RadioContent row, then close it, and ReadData reads the
 * rows back through a SELECT on FAVOURITERADIOS. LoadFavouriteRadios refills a caller's collection
 * from that read and marks which station is playing. It does this by matching Permalink against
 * the RadioHelper's selected radio, which is fetched from ServiceProvider when the singleton is
 * built.
 */
using Boom3D.Data;
using Boom3D.Helpers;
using Play.AppCommands;
using System;
using System.Collections.Generic;
using System.Data;

namespace Boom3D.RadioApp.Data
{
    class FavouriteRadiosDataAccess : IDbTable
    {
        /// <summary>
        /// RadioHelper is looked up once, when the static Instance is initialized, so it must
        /// already be registered with ServiceProvider by then.
        /// </summary>
        private FavouriteRadiosDataAccess()
        {
            radioHelper = ServiceProvider.Get<RadioHelper>();
        }

        public static FavouriteRadiosDataAccess Instance = new FavouriteRadiosDataAccess();
        private RadioHelper radioHelper;

        public int AddRow<T>(T item)
        {
            // Items that are not RadioContent are rejected with -1 and nothing is written.
            if (!(item is RadioContent tv))
            {
                return -1;
            }
            var database = new SQLite.SQLiteConnection(DataAccess.ConnectionString, true);
            // r is the value returned by sqlite-net's Insert (rows added), and it is passed back
            // to the caller.
            int r = database.Insert(tv);

            database.Close();
            database.Dispose();
            return r;
        }

        public void CreateTable()
        {
        }

        public List<RadioContent> ReadData()
        {
            string QUERY = "SELECT * FROM FAVOURITERADIOS";
            var tvs = DataAccess.GetDataByQuery<RadioContent>(QUERY);
            return tvs;
        }

        public void LoadFavouriteRadios(ICollection<RadioContent> collection, bool IsFirstLaunch = true)
        {
            var tvs = ReadData();
            // The collection is cleared after the read; if the read returns null, the collection
            // is left empty.
            collection.Clear();

            if (tvs != null)
            {
                foreach (RadioContent tv in tvs)
                {
                    collection.Add(tv);
                    // Every station is first reset to not playing, so only the one whose Permalink
                    // matches the selected radio ends up with that radio's CurrentlyPlaying value.
                    tv.CurrentlyPlaying = false;
                    if (radioHelper.selectedRadio != null)
                    {
                        if (tv.Permalink == radioHelper.selectedRadio.Permalink)
                        {
                            tv.CurrentlyPlaying = radioHelper.selectedRadio.CurrentlyPlaying;
                        }
                    }
                }
            }
        }

        public int RemoveRow<T>(T item)
        {
            if (!(item is RadioContent))
            {
                return -1;
            }
            var database = new SQLite.SQLiteConnection(DataAccess.ConnectionString, true);
            database.Delete(item);
            database.Close();
            database.Dispose();
            // Returns 0 whether or not a row was actually deleted.
            return 0;
        }

        public int UpdateRow<T>(T item)
        {
            throw new NotImplementedException();
        }

        IDataReader IDbTable.ReadData()
        {
            throw new NotImplementedException();
        }
    }
}

using Boom3D.Data;
using SQLite;
using System;

namespace Boom3D
{
    /// <summary>
    /// Each call opens its own connection. CreateTable creates the table only when it is missing,
    /// so any method works on a fresh database.
    /// </summary>
    public class OutputDevicesDataAccess : IDataProvider<OutputDevicesModel, int>
    {
        public int Add(OutputDevicesModel item)
        {
            using var conn = new SQLiteConnection(DataAccess.ConnectionString);

            conn.CreateTable<OutputDevicesModel>();
            // Replaces an existing row with the same primary key, so Add also overwrites.
            return conn.InsertOrReplace(item);
        }

        public OutputDevicesModel Get(int id)
        {
            using var conn = new SQLiteConnection(DataAccess.ConnectionString);
            conn.CreateTable<OutputDevicesModel>();
            // sqlite-net Get throws InvalidOperationException when no row has this key. This
            // overload does not catch it.
            return conn.Get<OutputDevicesModel>(id);
        }

        public OutputDevicesModel Get(string id)
        {
            using var conn = new SQLiteConnection(DataAccess.ConnectionString);
            try
            {
                conn.CreateTable<OutputDevicesModel>();
                return conn.Get<OutputDevicesModel>(id);
            }
            catch(InvalidOperationException)
            {
                // A missing row gives null here, unlike Get(int).
                return null;
            }

        }

        public int Update(OutputDevicesModel item)
        {
            using var conn = new SQLiteConnection(DataAccess.ConnectionString);

            try
            {
                conn.CreateTable<OutputDevicesModel>();
                return conn.Update(item);
            }
            catch (InvalidOperationException)
            {
                // -1 marks the caught exception. It is distinct from 0, which means no row had the
                // item's key.
                return -1;
            }
        }
    }
}

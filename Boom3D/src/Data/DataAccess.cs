using System;
using System.Collections.Generic;
using System.IO;
using Boom3D.Controls;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Boom3D.RadioApp;
using SQLite;

namespace Boom3D.Data
{
    /// <summary>
    /// The program's SQLite database. Every call opens its own connection to the file and closes
    /// it again, as the data access classes do.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// %LocalAppData%\Boom 3D\Boom3D.sqlite, the file App checks before initializing. It can be
        /// pointed elsewhere before first use.
        /// </summary>
        public static string DatabasePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Boom 3D", "Boom3D.sqlite");

        /// <summary>
        /// What SQLiteConnection takes: the database file path.
        /// </summary>
        public static string ConnectionString => DatabasePath;

        /// <summary>
        /// Creates the file and every table that is missing; existing tables and rows are kept. A
        /// Playlist table left by an older version is then carried into BoomPlaylist.
        /// </summary>
        public static void InitializeDatabase()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.CreateTable<PlaylistModel>();
                connection.CreateTable<UpNextBoomPlaylistModel>();
                connection.CreateTable<PlaylistSearchHistory>();
                connection.CreateTable<LibraryItem>();
                connection.CreateTable<RadioContent>();
                connection.CreateTable<RadioSearchHistory>();
                connection.CreateTable<OutputDevicesModel>();
                connection.CreateTable<AutomaticEQModel>();
                connection.CreateTable<DropDownModel>();
            }

            PlaylistDataAccess.Instance.MigratePlaylistData();
        }

        /// <summary>
        /// Runs an INSERT, UPDATE or DELETE (or other statement) with its ? parameters, and returns
        /// the number of rows changed.
        /// </summary>
        public static int CUD(string sql, params object[] args)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            return connection.Execute(sql, args);
        }

        /// <summary>
        /// Reads the rows of a query into T by column name. Returns null when the query fails, for
        /// example on a table that does not exist.
        /// </summary>
        public static List<T> GetDataByQuery<T>(string sql) where T : new()
        {
            using var connection = new SQLiteConnection(ConnectionString);
            try
            {
                return connection.Query<T>(sql);
            }
            catch (SQLiteException)
            {
                return null;
            }
        }
    }
}

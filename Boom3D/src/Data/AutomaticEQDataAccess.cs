using Boom3D.Data;
using SQLite;
using System.Collections.Generic;

namespace Boom3D
{
    /// <summary>
    /// Row of the AutomaticEQ table: the equalizer preset last used with an application.
    /// </summary>
    [Table("AutomaticEQ")]
    public class AutomaticEQModel
    {
        [PrimaryKey, Column("ApplicationName")]
        public string ApplicationName { get; set; }

        [Column("EQTitle")]
        public string EQTitle { get; set; }
    }

    /// <summary>
    /// Single shared store of the application to preset pairs used by automatic EQ.
    /// </summary>
    public class AutomaticEQDataAccess
    {
        public static AutomaticEQDataAccess Instance = new AutomaticEQDataAccess();

        private AutomaticEQDataAccess() { }

        public List<AutomaticEQModel> ReadData()
        {
            return DataAccess.GetDataByQuery<AutomaticEQModel>("SELECT * FROM AutomaticEQ");
        }

        public int AddRow(AutomaticEQModel item)
        {
            using var connection = new SQLiteConnection(DataAccess.ConnectionString);
            return connection.Insert(item);
        }

        /// <summary>
        /// Stores the application's preset, adding the row when the application has none yet, as
        /// the in-memory pairs do.
        /// </summary>
        public int UpdateRow(AutomaticEQModel item)
        {
            using var connection = new SQLiteConnection(DataAccess.ConnectionString);
            return connection.InsertOrReplace(item);
        }
    }
}

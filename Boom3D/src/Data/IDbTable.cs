using System.Data;

namespace Boom3D.Data
{
    /// <summary>
    /// A table of the program's database, with one shared access class per table.
    /// </summary>
    interface IDbTable
    {
        void CreateTable();

        int AddRow<T>(T item);

        int RemoveRow<T>(T item);

        int UpdateRow<T>(T item);

        IDataReader ReadData();
    }
}

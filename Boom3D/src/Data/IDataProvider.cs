namespace Boom3D
{
    /// <summary>
    /// Stored items of one kind, looked up by key.
    /// </summary>
    public interface IDataProvider<TItem, TKey>
    {
        int Add(TItem item);

        TItem Get(TKey id);

        TItem Get(string id);

        int Update(TItem item);
    }
}

namespace Boom3D.Store.Models
{
    public class StoreToken
    {
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// The products a Microsoft Store customer acquired.
    /// </summary>
    public class StoreCollection
    {
        public List<StoreCollectionItem> Items { get; set; }
    }

    public class StoreCollectionItem
    {
        public string ProductId { get; set; }

        public DateTimeOffset AcquiredDate { get; set; }

        /// <summary>
        /// The full product rather than a trial.
        /// </summary>
        public bool IsFull { get; set; }
    }
}

namespace Boom3D
{
    /// <summary>
    /// An account's profile as the account service returns it (implemented by User).
    /// </summary>
    public interface IUser
    {
        string EmailId { get; set; }
        string Username { get; set; }
        bool Offer { get; set; }
        string InstalledAt { get; set; }
        string UserId { get; set; }
        IEnumerable<IDevice> Devices { get; set; }
        IEnumerable<IPurchase> Purchases { get; set; }
        string Source { get; set; }
        string Session { get; set; }
        string Appaccesstoken { get; set; }
        string CreatedAt { get; set; }
        IPurchase ActivePurchase { get; }
    }

    /// <summary>
    /// One purchase of an account (implemented by Purchase).
    /// </summary>
    public interface IPurchase
    {
        int Status { get; set; }
        string ProductId { get; set; }
        string OrderId { get; set; }
        string Screen { get; set; }
        string ProductName { get; set; }
        int DeviceLimit { get; set; }
        int PurchaseDate { get; set; }
        string AppProductId { get; set; }
        bool Overdraft { get; set; }
        string Quantity { get; set; }
    }

    /// <summary>
    /// One device of an account (implemented by Device).
    /// </summary>
    public interface IDevice
    {
        bool Boom3d { get; set; }
        string Platform { get; set; }
        string Session { get; set; }
        string Deviceid { get; set; }
        string LastaccessAt { get; set; }
        string Appaccesstoken { get; set; }
    }

    /// <summary>
    /// The account service's answer to a request (implemented by UserRequestResult).
    /// </summary>
    public interface IUserRequestResult
    {
        string UserId { get; }
        string Session { get; }
        string Status { get; }
        string Reason { get; }
    }
}

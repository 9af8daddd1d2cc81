using Boom3D.Store;

namespace Boom3D
{
    /// <summary>
    /// A store: licence and trial state, price and purchase (implemented by Store.BaseStore).
    /// </summary>
    public interface IStore
    {
        StorePrice Price { get; }

        LicenseInfo License { get; }

        DateTime StoreInitDateTime { get; }

        Task<StoreInitState> Init();

        Task<PurchaseState> GetPurchaseStateAsync();

        Task<PurchaseState> Purchase();

        Task<TrialResponse> AquireTrial(string email = "", string key = "", Action<TrialResponse> AquireTrialCallback = null);
    }
}

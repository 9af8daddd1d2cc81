/*
 * Checks and buys the full app license through the Windows StoreContext and mirrors the outcome
 * onto the License object inherited from BaseStore. Each change ends with a property-changed event
 * that uses an empty name. Init creates a local license when none is active, then runs the
 * purchase-state check. An offline-license change event re-runs the same check. Purchase shows the
 * store dialog, owned by the process's main window, and maps the store's status onto
 * PurchaseState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Windows.Services.Store;

namespace Boom3D.Store
{
    public class MockMicrosoftStore : BaseStore
    {
        /// <summary>
        /// The default context for the current user is created once in the constructor. Its
        /// offline-license event is subscribed there too.
        /// </summary>
        readonly StoreContext _storeContext;

        public override StorePrice Price { get; }

        public MockMicrosoftStore(IUserAccount userAccount, JalnoZa.Logger.ILogger logger) : base(userAccount, logger)
        {
            _storeContext = StoreContext.GetDefault();
            _storeContext.OfflineLicensesChanged += StoreContext_OfflineLicensesChanged;
        }

        /// <summary>
        /// The returned state is discarded; the check is run only for the changes it makes to
        /// License.
        /// </summary>
        async void StoreContext_OfflineLicensesChanged(StoreContext sender, object args)
        {
            await GetPurchaseStateAsync();
        }

        /// <summary>
        /// A null app license gives Error. An active license whose product is in the user's
        /// collection gives Purchased. An active license whose product lookup returns null gives
        /// NotPurchased and leaves License untouched. Every other case clears IsPurchased and gives
        /// NotPurchased.
        /// </summary>
        public override async Task<PurchaseState> GetPurchaseStateAsync()
        {
            var app = await GetAppLicenseAsync();
            if(app == null)
            {
                return PurchaseState.Error;
            }
            if(app.IsActive)
            {
                var item = await GetAssociatedProducts();
                if (item == null)
                {
                    return PurchaseState.NotPurchased;
                }

                if (item.IsInUserCollection)
                {

                    License.IsLoggedIn = true;
                    // The expiry is pushed one day ahead on each successful check, so it stays in
                    // the future while checks keep confirming ownership.
                    License.ExpiryDate = DateTime.Now.AddDays(1);
                    License.IsPurchased = true;
                    // An empty property name tells INotifyPropertyChanged listeners that every
                    // property may have changed.
                    RaisePropertyChanged("");
                    return PurchaseState.Purchased;
                }
            }

            License.IsPurchased = false;
            RaisePropertyChanged("");
            return PurchaseState.NotPurchased;
        }

        private async Task<StoreProduct> GetAssociatedProducts()
        {
            var fullapp = await _storeContext.GetAssociatedStoreProductsAsync(new[] { "Consumable", "Durable", "UnmanagedConsumable" });
            // GetValueOrDefault returns null when the product ID is not among the returned
            // products. The caller treats that null as not purchased.
            return fullapp.Products.GetValueOrDefault("YOUR_STORE_PRODUCT_ID");
        }

        private async Task<StoreAppLicense> GetAppLicenseAsync()
        {
            return await _storeContext.GetAppLicenseAsync();
        }

        public override Task<StoreInitState> Init()
        {
            return Task.Run(async () =>
            {
                // On first run a license is acquired and its expiry is set to the acquisition time
                // itself, so it carries no extra period.
                if (!License.IsActive)
                {
                    License.Aquire();
                    License.ExpiryDate = License.AquisitionDateTime;
                    RaisePropertyChanged("");
                }
                await GetPurchaseStateAsync();
                return StoreInitState.Success;
            });
        }

        public override async Task<PurchaseState> Purchase()
        {
            return await PurchaseFullLicense();
        }

        private async Task<PurchaseState> PurchaseFullLicense()
        {
            // A desktop app must attach StoreContext to an owner window before the store can show
            // purchase UI.
            WinRT.CastExtensions.As<IInitializeWithWindow>(_storeContext).Initialize(Process.GetCurrentProcess().MainWindowHandle);
            var result = await _storeContext.RequestPurchaseAsync("YOUR_STORE_PRODUCT_ID");
            // Any extended error is reported as Error before the status is looked at.
            if (result.ExtendedError != null)
            {
                return PurchaseState.Error;
            }
            else
            {
                // AlreadyPurchased, network errors, server errors and unlisted statuses all end as
                // Error. Only Succeeded records a JoinedDate.
                switch (result?.Status)
                {
                    case StorePurchaseStatus.NetworkError:
                    case StorePurchaseStatus.ServerError:
                        break;
                    case StorePurchaseStatus.AlreadyPurchased:
                        RaisePropertyChanged("");
                        return PurchaseState.Error;
                    case StorePurchaseStatus.Succeeded:
                        License.JoinedDate = DateTime.Now;
                        RaisePropertyChanged("");
                        return PurchaseState.Purchased;
                    case StorePurchaseStatus.NotPurchased:
                        return PurchaseState.NotPurchased;
                    default:
                        break;
                }
                return PurchaseState.Error;
            }
        }

        
    }
}

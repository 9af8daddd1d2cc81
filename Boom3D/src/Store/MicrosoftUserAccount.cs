/*
 * Decides ownership from the Microsoft purchase history when no owned add-on is found in the store
 * collection. A service token is obtained and used to get the customer collection id from the
 * StoreContext. That id is saved in settings and passed to the collection service. A failed token
 * request, a failed collection lookup or any exception yields Error.
 */
using Boom3D.Store.Models;
using Foundation.Common;
using Foundation.Api.MicrosoftStore;
using Foundation.Core;
using Foundation.Core.Services;
using Windows.Services.Store;
using PurchaseState = Boom3D.Store.PurchaseState;

namespace Boom3D.Store
{
    public class MicrosoftUserAccount : BaseUserAccount
    {
        private readonly MicrosoftServices _microsoftServices;
        private readonly RemoteConfigService _configService;
        private readonly global::Foundation.Core.Settings _settings;
        private readonly StoreContext _storeContext;

        public MicrosoftUserAccount(
            MicrosoftServices microsoftServices,
            RemoteConfigService configService,
            global::Foundation.Core.Settings settings
           )
        {
            _microsoftServices = microsoftServices;
            _configService = configService;
            _settings = settings;
            _storeContext = StoreContext.GetDefault();
        }
        #region user Methods

        internal async Task<PurchaseState> CheckPurchaseHistory() {
            try 
            {                 
                if((await _microsoftServices.GetToken()).IsSuccess)
                {
                    // The id is stored in settings before the collection is read, so it is kept
                    // even if that lookup then fails.
                    var customerCollectionId = await _storeContext.GetCustomerCollectionsIdAsync(_microsoftServices.AccessToken, "d");
                    _settings.MicrosoftStore.CustomerCollectionID = customerCollectionId;
                    return await GetCollections(customerCollectionId);
                }
            }
            catch (Exception) { }
            return PurchaseState.Error;
        }

        private async Task<PurchaseState> GetCollections(string storeUserID)
        {
            var collectionResult = await _microsoftServices.GetCollectionAsync(storeUserID);
            if (collectionResult.IsSuccess)
            {
                foreach(var item in collectionResult.Value.Items)
                {
                    // Only items acquired before the remote-config model change date count, and
                    // among them only full items; for example, a full item acquired after that
                    // date is ignored.
                    if(item.AcquiredDate < RemoteConfigService.Properties.MicrosoftStoreModelChangeDateTimeUtc)
                    {
                        if (item.IsFull)
                            return PurchaseState.Purchased;
                    }
                    
                   
                }
                // A successful lookup with no qualifying item means NotPurchased, while a failed
                // lookup means Error.
                return PurchaseState.NotPurchased;
            }

            return PurchaseState.Error;
        }        

        #endregion
    }
}

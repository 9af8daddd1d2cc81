/*
 * Reads licensing state from the app's Windows Store add-ons and buys the full add-on. The
 * constructor loads program settings, binds the default StoreContext and starts a background price
 * lookup that fills Price when it completes. Ownership is found by checking several add-on ids
 * against the user's collection, falling back to the purchase history in MicrosoftUserAccount. The
 * result is written into the shared License. AquireLicense grants a 15-day trial and saves its
 * start time to program settings.
 */
using Boom3D.Store;
using Boom3D.Store.Models;
using Windows.Services.Store;
using Foundation.Common;
using Windows.ApplicationModel.Store;
using JalnoZa.Logger;
using WinRT;
using System.Diagnostics;
using Foundation.Core.Services;
using Foundation.Core;
using System.Threading.Tasks;
using System;
using Boom3D.Helpers;

namespace Boom3D.Store
{
    public class MicrosoftStore : BaseStore
    {
        #region UWP specific 

        private const string TrialAddOnStoreId = "9NGH4PKJ9SVW";
        private readonly MicrosoftUserAccount _userAccount;
        private readonly StoreContext _storeContext;
        private readonly ProgramSettings programSettings;
        private readonly Settings settings;
        private readonly ILogger _fileLogger;
        /// <summary>
        /// Stays null until the background lookup started in the constructor completes.
        /// </summary>
        private StorePrice _price;

        public override StorePrice Price => _price;
        #endregion

        /// <summary>
        /// Checked for ownership in GetPurchaseStateAsync, together with the three ids below; it is
        /// also the default product that is priced and bought.
        /// </summary>
        private string FullAddOnStoreId = "9NF6QP04P1S4";
        private readonly string TwentyPercent = "9NCBHLKNVDQS";
        private readonly string ThirtyPercent = "9PNJZQFJ605K";
        private readonly string FiftyPercent = "9P530B8B3RXC";

        public MicrosoftStore(IUserAccount userAccount, ProgramSettings programSettings, Settings settings,ILogger logger) : base(userAccount, logger)
        {
           
            this.programSettings = programSettings;
            this.settings = settings;
            this._fileLogger = logger;
            programSettings.Load();
           
            _storeContext = StoreContext.GetDefault();
            // The account supplied for this store must be a MicrosoftUserAccount; any other type
            // throws InvalidCastException here.
            _userAccount = (MicrosoftUserAccount)userAccount;
            GetProductPrice();
        }

        public override Task<StoreInitState> Init()
        {
            base.Init();
            // The purchase check is not awaited, so Init reports Success before the license state
            // is known; the check updates License when it finishes.
            GetPurchaseStateAsync();
            return Task.Run(() => StoreInitState.Success);
        }

        private StorePrice GetProductPrice()
        {
            // The continuation runs once the add-on query completes, copies the store price fields
            // into a StorePrice and notifies listeners of Price.
            this.GetAddon(FullAddOnStoreId).ContinueWith(r =>
            {
                var product = r.Result.Value;

                _price = new StorePrice(
                          product.Price.CurrencyCode,
                          product.Price.FormattedBasePrice,
                          product.Price.FormattedPrice,
                          product.Price.FormattedRecurrencePrice,
                          product.Price.IsOnSale,
                          product.Price.SaleEndDate);

                OnPropertyChanged(nameof(Price));
            });

            return null;
        }

        public override async Task<PurchaseState> Purchase()
        {
            // The returned state comes from a fresh ownership check rather than from
            // PurchaseFullLicense, so existing ownership is still reported if the dialog is
            // cancelled.
            await PurchaseFullLicense();
            var r = await GetPurchaseStateAsync();
            return r;
        }

       

        public override async Task<PurchaseState> GetPurchaseStateAsync()
        {
            // Ids are tried in this order, and the first one found in the user's collection ends
            // the search.
            var storeAddOnStoreIds = new[] { FullAddOnStoreId, TwentyPercent, ThirtyPercent, FiftyPercent };
            var result = await GetAddon(storeAddOnStoreIds);
            PurchaseState purchaseState;
            if (result.IsSuccess && result.Value != null)
            {
                    // When no listed add-on is owned, the Microsoft purchase history decides and
                    // can yield Purchased, NotPurchased or Error.
                    purchaseState = result.Value.IsInUserCollection ? PurchaseState.Purchased : await _userAccount.CheckPurchaseHistory();
            }
            else
            { 
                purchaseState = PurchaseState.Error;
            }

            // Error leaves License untouched, so a failed store query does not clear an earlier
            // purchased state.
            if (purchaseState == PurchaseState.Purchased)
            {
               SetPurchasedState();
            }
            else if(purchaseState == PurchaseState.NotPurchased)
            {
                License.IsPurchased = false;
            }
           

            OnPropertyChanged("");
            return purchaseState;
        }

        private void SetPurchasedState()
        {  
                // Uses the default acquisition date, sets JoinedDate one minute after it and sets
                // the expiry to DateTime.MaxValue.
                License.Aquire(default);
                License.JoinedDate = License.AquisitionDateTime.AddMinutes(1);
                License.ExpiryDate = DateTime.MaxValue;
                License.IsPurchased = true;
                License.IsLoggedIn = true;      
                OnPropertyChanged("");         
        }

        protected override void AquireLicense()
        {
            // Runs only when License is not active, so an active license keeps its dates. For
            // example, acquiring at 10:00 on day 1 gives JoinedDate 10:01 and an expiry of 10:00
            // on day 16.
            if (!License.IsActive)
            {
                programSettings.AquisitionDate = DateTime.Now;
                License.Aquire(programSettings.AquisitionDate);
                License.JoinedDate = License.AquisitionDateTime.AddMinutes(1);
                License.ExpiryDate = License.AquisitionDateTime.AddDays(15);
                License.IsLoggedIn = true;
                OnPropertyChanged("");
                programSettings.Save();
            }
        }

        #region Purchase

        private async Task<Result<StoreProduct>> GetAddon(string addOnId)
        {
            var associatedStoreProductsResult = await _storeContext.GetAssociatedStoreProductsAsync(new[] { "Durable" });
            if (associatedStoreProductsResult.ExtendedError == null)
            {
                try
                {
                    // The Products indexer throws when the id is not among the returned durable
                    // add-ons; the exception is logged and a Failure is returned with no store
                    // error details.
                    return Result<StoreProduct>.Success(associatedStoreProductsResult.Products[addOnId]);
                }
                catch (Exception exception)
                {
                    _fileLogger.RecordError(exception.Message, exception);
                }

            }
            return Result<StoreProduct>.Failure(0, associatedStoreProductsResult.ExtendedError?.Message, associatedStoreProductsResult.ExtendedError?.InnerException);
        }

        private async Task<Result<StoreProduct>> GetAddon(string[] addOnIds)
        {
            var associatedStoreProductsResult = await _storeContext.GetAssociatedStoreProductsAsync(new[] { "Durable" });
            if (associatedStoreProductsResult.ExtendedError == null)
            {
                // When no id is owned, Success carries the last product that was found, or null if
                // none was, so callers must check both Value and IsInUserCollection.
                StoreProduct? product = null;
                foreach (var addOnId in addOnIds)
                {                       
                    try
                    {
                        product =  associatedStoreProductsResult.Products[addOnId];
                    }
                    catch (Exception exception)
                    {
                        _fileLogger.RecordError(exception.Message, exception);
                    }

                    if(product != null && product.IsInUserCollection)
                    {                          
                        break;
                    }
                }

                return Result<StoreProduct>.Success(product);

            }
            return Result<StoreProduct>.Failure(0, associatedStoreProductsResult.ExtendedError?.Message, associatedStoreProductsResult.ExtendedError?.InnerException);
        }

        private async Task<StorePurchaseResult> RequestPurchaseAsync(StoreProduct product)
        {
            // In a desktop app the Store purchase dialog needs an owner window, so the
            // StoreContext is bound to the process main window handle before the request is made.
            var storeAppWindow = _storeContext.As<IInitializeWithWindow>();

            storeAppWindow.Initialize(Process.GetCurrentProcess().MainWindowHandle);
            return await product.RequestPurchaseAsync();
        }

        private async Task<PurchaseState> PurchaseFullLicense()
        {
            var storeId = FullAddOnStoreId;

            // A non-empty coupon code from the offer settings is used as the add-on id to buy, in
            // place of the full add-on.
            if (!string.IsNullOrEmpty(settings.Offer.CouponCode))
            {
                storeId = settings.Offer.CouponCode;
            }

            var result = await GetAddon(storeId);

            if (result.IsSuccess == false)
                return PurchaseState.Error;

            var status = await RequestPurchaseAsync(result.Value);
            if (status.ExtendedError != null)
            {
                return PurchaseState.Error;
            }

            // This reads the product fetched before the dialog, so it shows ownership as it was
            // before the purchase.
            if (result.Value.IsInUserCollection == false)
            {
                switch (status?.Status)
                {
                    case StorePurchaseStatus.AlreadyPurchased:
                        {
                            OnPropertyChanged("");
                            return PurchaseState.Error;
                        }

                    case StorePurchaseStatus.Succeeded:
                        // Only a successful purchase sets JoinedDate to now; any status not listed
                        // in the switch falls through to Error.
                        License.JoinedDate = DateTime.Now;
                        OnPropertyChanged("");
                        return PurchaseState.Purchased;

                    case StorePurchaseStatus.NotPurchased:
                        return PurchaseState.NotPurchased;
                }

                return PurchaseState.Error;
            }
            else
            {
                return PurchaseState.AlreadyPurchased;
            }  
        }
        #endregion

    }
}

using Boom3D.Helpers;
using Foundation.Core;
using JalnoZa.Logger;

namespace Boom3D.Store
{
    /// <summary>
    /// The store of the web-store build: the purchase is made on the web store page, and the
    /// purchase state is read from the signed-in account's purchases.
    /// </summary>
    public class WebStore : BaseStore
    {
        private readonly IUserAccount _userAccount;
        private readonly LoopbackController _loopbackController;

        public override StorePrice Price { get; }

        /// <summary>
        /// The trial length a new licence gets.
        /// </summary>
        protected virtual int DefaultTrialDays
        {
            get => License.DefaultTrialDays;
            set => License.DefaultTrialDays = value;
        }

        public WebStore(IUserAccount userAccount, LoopbackController loopbackController, ILogger logger = null)
            : base(userAccount, logger ?? ServiceProvider.Get<ILogger>())
        {
            _userAccount = userAccount;
            _loopbackController = loopbackController;
            // The account's pages (sign-up confirmation, web login) send the browser back to the
            // loopback address, so it listens from the start.
            _ = loopbackController.ReceiveCodeAsync();
        }

        /// <summary>
        /// Refreshes the user from the account service, then matches its purchases.
        /// </summary>
        public override async Task<PurchaseState> GetPurchaseStateAsync()
        {
            await _userAccount.UpdateUserAsync();
            return await _userAccount.GetPurchaseState();
        }

        /// <summary>
        /// Opens the web store page (with an offer's parameters, if one is running). The page sends
        /// the browser back to the loopback address, where the account reads the purchase.
        /// </summary>
        public override Task<PurchaseState> Purchase()
        {
            _ = _loopbackController.ReceiveCodeAsync();
            var offer = Settings.Default.Offer.StoreUrlParams;
            LibraryHelper.StartDefaultBrowser($"{Constants.StoreBaseUrl}?ru={Uri.EscapeDataString(_loopbackController.RedirectUri)}{(string.IsNullOrEmpty(offer) ? "" : "&" + offer.TrimStart('?', '&'))}");
            return GetPurchaseStateAsync();
        }
    }
}

/*
 * Base class for store implementations. It checks the license held by a user account when the
 * store starts. Init runs on a worker task: it acquires the license, sets the install time if none
 * was stored, and compares today with the license's PreviousDate to detect the clock being moved
 * back. Subclasses supply the price, purchase-state lookup and purchase, and can override the
 * license acquisition and trial request.
 */
using System;
using Foundation.Core;
using JalnoZa.Logger;

namespace Boom3D.Store
{
    public abstract class BaseStore : NotifyPropertyChanged, IStore
    {
        public abstract StorePrice Price { get; }

        public abstract Task<PurchaseState> GetPurchaseStateAsync();
        public abstract Task<PurchaseState> Purchase();

        /// <summary>
        /// The license is taken from the user account in the constructor and is read and updated by
        /// Init.
        /// </summary>
        public virtual LicenseInfo License { get; }

        public DateTime StoreInitDateTime { get; private set; }

        private readonly ILogger _fileLogger;

        public BaseStore(IUserAccount userAccount, ILogger logger)
        {
            License = userAccount.License;
            _fileLogger = logger;
         }

        /// <summary>
        /// The event is logged on the caller's thread. The date checks then run on a worker task,
        /// and any exception inside that task becomes StoreInitState.Exception instead of faulting
        /// the task.
        /// </summary>
        public virtual Task<StoreInitState> Init()
        {
            _fileLogger.RecordEvent("BaseStore.Init()");

            return Task.Run(() =>
            {
                try
                {
                    AquireLicense();

                    //Initialize date and time and store in properties..
                    if(License.InstallDateTime == default(DateTime))
                    {
                        // The install time is stamped once, on the first Init that finds it unset.
                        License.InstallDateTime = DateTime.Now;
                    }
                    StoreInitDateTime = DateTime.Now;

                    // Init succeeds when today is after PreviousDate and the install time is not
                    // in the future, or when the license is purchased. If today is on or before
                    // PreviousDate, for example after the clock was set back, an unpurchased
                    // license gives DateChanged.
                    if ((License.InstallDateTime <= StoreInitDateTime
                        && StoreInitDateTime.Date > License.PreviousDate) || License.IsPurchased)
                    {
                        // Check if userCountdate is previous day
                        if(License.PreviousDate.AddDays(1) != StoreInitDateTime.Date)
                        {
                            // PreviousDate is moved to yesterday, so a second Init on the same day
                            // still passes. For example, with PreviousDate on day 5 and today day
                            // 9, PreviousDate becomes day 8.
                            License.PreviousDate = StoreInitDateTime.Date.AddDays(-1);
                        }

                        return StoreInitState.Success;
                    }

                    if (License.IsPurchased)
                    {
                        return StoreInitState.Success;
                    }

                    return StoreInitState.DateChanged;
                }
                catch (Exception)
                {
                    return StoreInitState.Exception;
                }
            });
        }

        /// <summary>
        /// This runs first inside Init's task, so an exception thrown here makes Init report
        /// StoreInitState.Exception.
        /// </summary>
        protected virtual void AquireLicense()
        {
            License.Aquire(default);
        }

        /// <summary>
        /// The base version throws NotImplementedException, so only stores that override it can be
        /// asked for a trial.
        /// </summary>
        public virtual Task<TrialResponse> AquireTrial(string email = "", string key = "", Action<TrialResponse> AquireTrialCallback = null)
        {
            throw new NotImplementedException();
        }
    }
}

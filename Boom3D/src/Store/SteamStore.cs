/*
 * Gets the Steam license state by calling a native init function once and caching the result. The
 * result is applied to the shared License, with a trial window of 30 days from the acquisition
 * date when the call returns. Init, GetPurchaseStateAsync and Purchase all go through
 * SteamLicenseCheck, so every later query reuses the first result.
 */
using System.Runtime.InteropServices;
using Boom3D.Helpers;
using Boom3D.Store.Models;
using JalnoZa.Logger;

namespace Boom3D.Store
{
    #region Unmanaged
    /// <summary>
    /// A wrapper around the native Steam helper library
    /// </summary>
    public static class Steam
    {
        private const string SteamHelperDll = @"SteamHelper.dll";

      
        public static int SteamInit()
        {
            return NativeMethods.InitSteam();
        }

        private static class NativeMethods
        {
            [DllImport(SteamHelperDll, EntryPoint = "InitSteam", CallingConvention = CallingConvention.StdCall)]
            public static extern int InitSteam();
        }
    }

    #endregion
    public class SteamStore : BaseStore
    {
        /// <summary>
        /// Once set, later checks return the cached _state without calling into the native library
        /// again.
        /// </summary>
        private bool _isSteamInitialized;
        private PurchaseState _state;
        public override StorePrice Price { get; }

        public SteamStore(IUserAccount userAccount, ILogger? logger) : base(userAccount, logger)
        {
           
        }

        public override Task<PurchaseState> GetPurchaseStateAsync()
        {
            return Task.Run(() => SteamLicenseCheck());
        }

        public override async Task<StoreInitState> Init()
        {
            var state = await base.Init();
            if (state == StoreInitState.Success)
            {
                SteamLicenseCheck();
            }
            return state;
        }

        internal PurchaseState SteamLicenseCheck()
        {
            if (_isSteamInitialized)
            {
                return _state;
            }
            try
            {
                var result = Steam.SteamInit();
                // A native return of 2 is treated as purchased; any other value leaves only the
                // trial.
                if (result == 2)
                {
                    InitSteamTrial();
                    License.IsPurchased = true;
                    OnPropertyChanged("");
                    _state = PurchaseState.Purchased;
                }
                else
                {
                    InitSteamTrial();
                    _state = PurchaseState.NotPurchased;
                }

                _isSteamInitialized = true;
            }
            catch(Exception ex)
            {                
                // A failing native call, for example a DLL that cannot be found, still marks the
                // check as done, so the state stays NotPurchased for the process and License is
                // not changed.
                _isSteamInitialized = true;
                _state = PurchaseState.NotPurchased;               
            }
            return _state;
        }

        private void InitSteamTrial()
        {
            License.IsLoggedIn = true;
            License.IsPurchased = false;
            License.JoinedDate = License.AquisitionDateTime;
            License.ExpiryDate = License.AquisitionDateTime.AddDays(30); ;
            OnPropertyChanged("");
        }
        #region Methods

        public override async Task<PurchaseState> Purchase()
        {
            await LibraryHelper.StartDefaultBrowserAsync("steam://store/1071100");
            // Opening the store page does not wait for a purchase, and because the result is
            // cached, this returns the state found by the first check.
            return SteamLicenseCheck();
        }

        #endregion
    }

    public class SteamUserAccount : BaseUserAccount { }
}

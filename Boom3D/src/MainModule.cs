/*
 * Registers store, account, API, radio, notification, device-data, player and hotkey services with
 * the binder when the module loads. RegisterStore runs first and adds the loopback controller,
 * user account and web store. The user service and both API providers then go through Bind with
 * false, while every later interface binding passes true.
 */
using Audio;
using AudioEngine.Audio;
using Boom3D.RadioApp;
using Boom3D.Store;
using Boom3D.Utils;
using Foundation.Api;
using Foundation.Core;
using Foundation.Core.Services;
using Loc;

namespace Boom3D
{
    /// <summary>
    /// A module containing services required by the application.
    /// </summary>
    internal class MainModule : IModule
    {
        public void OnLoad(IBinder binder)
        {
            RegisterStore(binder);

            // These three bindings are the only ones in this module that pass false.
            binder.Bind<IUserService, UserService>(false);
            binder.Bind<IApiProvider, RefitApiProvider>(false);
            binder.Bind<IAppApiProvider, AppApiProvider>(false);
            binder.BindSingleton<RadioHelper>();
            binder.BindSingleton<NotificationManager>();

            binder.Bind<IDataProvider<OutputDevicesModel, int>, OutputDevicesDataAccess>(true);
            binder.Bind<IModernAudioPlayer, ModernAudioPlayer>(true);
            binder.Bind<IHotkeyListener, HotkeyListener>(true);
            binder.Bind<IHotkeyActor, HotkeyViewActor>(true);

        }

        /// <summary>
        /// Registers the store services required for the Store.
        /// </summary>
        /// <param name="binder">The code binding service.</param>
        private static void RegisterStore(IBinder binder)
        {
            binder.BindSingleton<LoopbackController>();
            binder.Bind<IUserAccount, UserAccount>(true);
            binder.Bind<IStore, WebStore>(true);
        }

        /// <summary>
        /// Empty, since the module keeps no state of its own to release.
        /// </summary>
        public void Dispose() { }
    }
}

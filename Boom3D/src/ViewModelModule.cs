/*
 * Registers the view models with the binder when the module loads. ChromeViewModel goes through
 * BindSingleton and every other one through BindToSelf, and ServiceLocator resolves some of them
 * by type. Dispose has nothing to release.
 */
using Boom3D.PlaylistApp;
using Foundation.Core;

namespace Boom3D
{
    #nullable enable
    /// <summary>
    /// A module containing the ViewModels required by the application.
    /// </summary>
    internal class ViewModelModule : IModule
    {
        public void Dispose() { }

        public void OnLoad(IBinder Binder)
        {
            Binder.BindSingleton<ChromeViewModel>();
            Binder.BindToSelf<AllSongsPlaylistViewModel>();
            Binder.BindToSelf<UserPlaylistViewModel>();
            Binder.BindToSelf<PlaylistItemViewModel>();
            Binder.BindToSelf<SettingsViewModel>();
            Binder.BindToSelf<AboutViewModel>();
            Binder.BindToSelf<DevicesViewModel>();
            Binder.BindToSelf<FeedbackViewModel>();
            Binder.BindToSelf<AudioEffectViewModel>();
            Binder.BindToSelf<MainViewModel>();
            Binder.BindToSelf<AppVolumeViewModel>();
        }
    }
}

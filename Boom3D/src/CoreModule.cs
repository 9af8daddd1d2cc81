/*
 * Registers the core services with the binder when the module loads. The icon set, the service
 * interfaces, the logger and analytics go through Bind with true. Managers such as HotKeyManager,
 * Settings, AudioDeviceManager and AudioEffectController go through BindSingleton, and
 * DriverManager alone goes through BindToSelf.
 */
using AudioEngine.Audio;
using Boom3D.Services;
using Boom3D.Utils;
using Foundation.Core;
using JalnoZa.Logger;

namespace Boom3D
{
    /// <summary>
    /// A module containing core services required by the application.
    /// </summary>
    internal class CoreModule : IModule
    {
        /// <summary>
        /// Empty, since the module keeps no state of its own to release.
        /// </summary>
        public void Dispose() { }

        public void OnLoad(IBinder binder)
        {
            // Bind the IconSet
            binder.Bind<IIconSet, FluentIcons>(true);

            // Bind the Services
            binder.Bind<IDialogService, DialogBoxService>(true);
            binder.Bind<IWebClient, AppWebClient>(true);
            binder.Bind<IUpdateChecker, UpdateChecker>(true);
            binder.Bind<IUpdateManager, UpdateManager>(true);
            binder.Bind<IFeedbackManager, FeedbackManager>(true);
            binder.Bind<IDeviceBalanceManager, DeviceBalanceManager>(true);

            binder.BindSingleton<HotKeyManager>();
            binder.BindSingleton<Settings>();
            binder.BindSingleton<ProgramSettings>();
            binder.BindSingleton<AudioDeviceManager>();
            binder.BindSingleton<Audio.RemoteAudioManager>();
            binder.Bind<ILogger, FileLogger>(true);
            binder.Bind<IAnalytics, Analytics>(true);
            binder.BindSingleton<AudioEffectController>();
            binder.BindToSelf<DriverManager>();
            binder.BindSingleton<TrayIconManager>();
        }
    }
}

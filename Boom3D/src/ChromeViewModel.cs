/*
 * Runs startup work for the main window and saves settings when disposed. Init records the device
 * ID, then schedules tracking calls to run 5000 ms later. These calls report a first launch once
 * and send launch data until one attempt succeeds, and they are made only when the internet is
 * available. Any exception in that delayed work is swallowed. On a first run with run-on-startup
 * enabled, Init also creates a startup-folder shortcut.
 */
using System;
using JalnoZa.Logger;
using Foundation.Core;
using Boom3D.Helpers;
using Boom3D.Properties;

namespace Boom3D
{
    public class ChromeViewModel : ViewModelBase, IDisposable
    {
        private readonly Settings settings;
        private readonly TrackingService trackingService;

        public ChromeViewModel(Settings Settings, TrackingService trackingService)
        {
            settings = Settings;
            this.trackingService = trackingService;
            Init();
        }

        private void Init()
        {
            LibraryHelper.GetDeviceID();
            // The body runs after a 5000 ms delay rather than during construction.
            TimedAction.ExecuteWithDelay(async () =>
            {
                try
                {
                    if (LibraryHelper.IsInternetAvailable())
                    {
                        if (PersistentSettings.User.IsFirstLaunch)
                        {
                            var result = await trackingService.FirstLaunch();
                            if (result.IsSuccess)
                            {
                                analytics.RecordEvent(LogConstant.Event.FirstLaunch);
                            }
                            // The first-launch flag is cleared whether or not the report
                            // succeeded, so a failed report is not retried on later launches.
                            PersistentSettings.User.IsFirstLaunch = false;
                        }

                        // IsDataSent is set and saved only after a successful Launch call, so
                        // every later start tries again until one attempt succeeds.
                        if (!TempSettings.Default.IsDataSent)
                        {
                            var result = await trackingService.Launch();
                            if (result.IsSuccess)
                            {
                                TempSettings.Default.IsDataSent = true;
                                TempSettings.Default.Save();
                            }
                        }
                    }
                }
                catch (Exception) { }
            }, delay: 5000);

            if (settings.IsFirstRun && settings.IsRunOnStartupEnabled)
            {
                BoomHelper.CreateStartupFolderShortcut();
            }
        }

        public void Dispose()
        {
            // Disposing is what persists the settings object passed to the constructor.
            settings.Save();
        }
    }
}

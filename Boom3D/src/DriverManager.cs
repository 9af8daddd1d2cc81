using Foundation.Core;
using JalnoZa.Logger;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Boom3D
{
    public class DriverManager
    {
        /// <summary>
        /// The logger is static but set by each constructor, so the last DriverManager built
        /// decides the logger for every instance.
        /// </summary>
        private static ILogger _fileLogger;
        private readonly AudioEffectController audioEffectController;
        private readonly Settings settings;

        /// <summary>
        /// This is the driver version bundled with this build. CheckUpdate compares the installed
        /// driver against it.
        /// </summary>
        public Version CurrentDriverVersion { get; private set; } = new Version(16, 51, 4, 105);

        public bool CheckUpdate()
        {
            var currentDriverVersion = CurrentDriverVersion;
            // The driver version is refreshed first, so the comparison does not use a stale value.
            settings.WMIProperties.UpdateDriverVersion();
            _fileLogger.RecordEvent("Check Update Driver ", settings.WMIProperties.DriverVersion.ToString());
            if (settings.WMIProperties.DriverVersion == currentDriverVersion)
            {
                // A matching version turns AllowDriverUpdate back on, so a later mismatch can
                // offer an update.
                settings.AllowDriverUpdate = true;
                return false;
            }
            else if (settings.WMIProperties.DriverVersion != new Version(0, 0, 0, 0) && settings.WMIProperties.DriverVersion != currentDriverVersion && settings.AllowDriverUpdate)
            {
                return true;
            }
            return false;
        }

        public DriverManager(Settings settings, ILogger fileLogger, AudioEffectController audioEffectController)
        {
            _fileLogger = fileLogger;
            this.settings = settings;
            this.audioEffectController = audioEffectController;
        }

        internal async Task<bool> InstallDriverAsync(InstallProcess installProcess, bool isUpdate)
        {
            _fileLogger.RecordEvent("DriverManager.InstallDriverAsync()", null);
            // This is set before the elevation prompt, so it stays true even if the prompt is
            // declined.
            Settings.Default.IsPermissionGranted = true;

            return await Task.Run(() =>
            {
                Process installerProcess = null;
                // The utility is resolved from the app directory at run time.
                string fileName = Path.Combine(ServiceProvider.AppDir, "DriverInstallUtility.exe");

                try
                {
                    // An update always runs the installer. Otherwise the installer runs only when
                    // TurnOnBoom returns false.
                    if (CanInstall(isUpdate))
                    {
                        installProcess?.Invoke(true);
                        // With UseShellExecute and the runas verb, Windows shows an elevation
                        // prompt. Declining it throws Win32Exception, which returns false.
                        installerProcess = Process.Start(new ProcessStartInfo(fileName)
                        {
                            UseShellExecute = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = fileName,
                            Verb = "runas"
                        });
                        // Blocks a thread-pool thread inside Task.Run, not the UI thread, until
                        // the installer exits.
                        installerProcess.WaitForExit();
                        // On success, false is reported here and again in finally, so callbacks
                        // must tolerate a repeated false.
                        installProcess?.Invoke(false);
                        return true;
                    }
                    // Also true when no install was needed. False is returned only when an
                    // exception is caught.
                    return true;
                }
                catch (System.ComponentModel.Win32Exception win32Exception)
                {
                    _fileLogger.RecordError("DriverManager.InstallDriverAsync() Win32Exception", win32Exception, null);
                    return false;
                }
                catch (Exception e)
                {
                    _fileLogger.RecordError("DriverManager.InstallDriverAsync()", e, null);
                    return false;
                }
                finally
                {
                    installProcess?.Invoke(false);
                    installerProcess?.Dispose();
                }
            });
        }

        private bool CanInstall(bool isUpdate)
        {
            return isUpdate || !audioEffectController.TurnOnBoom();
        }

        public static async Task<bool> UninstallAsync()
        {
            return await Task.Run(() =>
            {
                Process installerProcess = null;
                string fileName = Path.Combine(ServiceProvider.AppDir, "DriverInstallUtility.exe");
                try
                {
                    // The "/u" argument runs the same utility in uninstall mode, with the same
                    // elevation prompt.
                    installerProcess = Process.Start(
                     new ProcessStartInfo(fileName, "/u")
                     {
                         UseShellExecute = true,
                         WindowStyle = ProcessWindowStyle.Hidden,
                         FileName = fileName,
                         Verb = "runas"
                     });
                    installerProcess.WaitForExit();
                    // Adds a fixed three-second wait after the uninstaller exits before reporting
                    // success.
                    Task.Delay(3000).Wait();
                    return true;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    installerProcess?.Dispose();
                }
            });
        }

        /// <summary>
        /// Called with true just before the installer starts and with false once it has finished or
        /// failed.
        /// </summary>
        public delegate void InstallProcess(bool isInstall);
    }
}

using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Boom3D.Utils
{
    /// <summary>
    /// Start-up helpers: settings file check, restart, and the Startup-folder shortcut.
    /// </summary>
    public static class BoomHelper
    {
        private static readonly string StartupShortcutPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Boom 3D.lnk");

        /// <summary>
        /// Opens the user settings file. A damaged file is deleted and false is returned, so a
        /// restart begins with default settings.
        /// </summary>
        public static bool IsSettingsFileReadable()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                return true;
            }
            catch (ConfigurationErrorsException exception)
            {
                var file = exception.Filename ?? (exception.InnerException as ConfigurationErrorsException)?.Filename;
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    return true;
                File.Delete(file);
                return false;
            }
        }

        /// <summary>
        /// Starts a new process of the app with the same arguments.
        /// </summary>
        public static void Restart()
        {
            Process.Start(Environment.ProcessPath, Environment.GetCommandLineArgs().Skip(1));
        }

        /// <summary>
        /// Puts a shortcut in the user's Startup folder that starts the app in the tray.
        /// </summary>
        public static void CreateStartupFolderShortcut()
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic shortcut = shell.CreateShortcut(StartupShortcutPath);
            shortcut.TargetPath = Environment.ProcessPath;
            shortcut.Arguments = "--tray";
            shortcut.WorkingDirectory = AppContext.BaseDirectory;
            shortcut.Save();
        }

        public static void DeleteBoomStartupShortcut()
        {
            if (File.Exists(StartupShortcutPath))
                File.Delete(StartupShortcutPath);
        }
    }
}

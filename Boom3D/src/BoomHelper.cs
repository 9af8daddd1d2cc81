using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Foundation.Core;

namespace Boom3D
{
    /// <summary>
    /// Start-up helpers: settings file check, restart, the Startup-folder shortcut and the clock
    /// check.
    /// </summary>
    public static class BoomHelper
    {
        // The file Settings.Default loads (Settings.DefaultFilePath, which is out of reach once
        // loading it has failed).
        private static readonly string SettingsFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Boom3D", "settings.json");

        private static readonly string StartupShortcutPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Boom 3D.lnk");

        /// <summary>
        /// Reads the settings files. A damaged one is deleted and false is returned, so a restart
        /// begins with default settings (Settings.Default can't be read again in this process).
        /// </summary>
        public static bool IsSettingsFileReadable()
        {
            try
            {
                _ = Settings.Default;
            }
            catch (TypeInitializationException)
            {
                return !DeleteFile(SettingsFilePath);
            }
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException exception)
            {
                return !DeleteFile(exception.Filename ?? (exception.InnerException as ConfigurationErrorsException)?.Filename);
            }
            return true;
        }

        private static bool DeleteFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return false;
            File.Delete(file);
            return true;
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

        /// <summary>
        /// True when the clock has been set back since this launch.
        /// </summary>
        public static bool IsDateTimeChanged()
        {
            return DateTime.Now < App.LaunchDateTime;
        }

        public static void DeleteBoomStartupShortcut()
        {
            if (File.Exists(StartupShortcutPath))
                File.Delete(StartupShortcutPath);
        }
    }
}

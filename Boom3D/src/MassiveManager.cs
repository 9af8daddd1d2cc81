/*
 * Makes sure the Massive component matches the version named by remote config before handing off
 * to MassiveAPI. DownloadMassiveInstallerAsync compares the product version of
 * MassiveInstaller.exe in the app folder with the configured version. On a match it calls
 * InitAndOptInUser directly. Otherwise it downloads an MSI into the local Temp folder and reports
 * progress through bindable properties, and the completion handler runs msiexec and then
 * initializes. CheckMassive separately sets IsMassiveSupported from the saved opt-in or the remote
 * flag.
 */
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Properties;
using Foundation.Core;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace Boom3D
{
    public class MassiveManager : NotifyPropertyChanged
    {
        private readonly string _tempFolder;
        private readonly string _massivePath;
        private readonly string _massiveTempPath;
        private readonly string _massiveFileName = "MassiveInstaller.exe";
        private readonly string _massiveInstallerName = "Boom3DLite.msi";
        /// <summary>
        /// Carries the launch flag across the async download so InstallBoom3DLite can pass it on;
        /// cleared after each hand-off.
        /// </summary>
        private bool _isCalledOnLaunch = false;
        private int downloadProgress;
        private bool isDownloading;

        public int DownloadProgress
        {
            get => downloadProgress;
            set
            {
                // Equal values are ignored so PropertyChanged fires only on a real change.
                if (downloadProgress == value)
                    return;
                downloadProgress = value;
                RaisePropertyChanged(nameof(DownloadProgress));
            }
        }
        public bool IsDownloading
        {
            get => isDownloading;
            set
            {
                if (isDownloading == value)
                    return;
                isDownloading = value;
                RaisePropertyChanged(nameof(IsDownloading));
            }
        }
        public MassiveManager()
        {
            string localFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The MSI is saved under LocalApplicationData\Temp, while the version check reads the
            // executable beside the app.
            _tempFolder = Path.Combine(localFolderPath, "Temp");
            _massivePath = Path.Combine(ServiceProvider.AppDir, _massiveFileName);
            _massiveTempPath = Path.Combine(_tempFolder, _massiveInstallerName);
        }
        private bool CheckIfMassiveInstalled(string currentMassiveVersion)
        {
            if (File.Exists(_massivePath))
            {
                string massiveVersion = FileVersionInfo.GetVersionInfo(_massivePath).ProductVersion;
                // All whitespace is stripped from both versions before an exact, case-sensitive
                // comparison; for example, "1.2. 3" matches "1.2.3", but "1.2.4" does not.
                var regex = new System.Text.RegularExpressions.Regex(@"\s+");
                massiveVersion = regex.Replace(massiveVersion, string.Empty);
                currentMassiveVersion = regex.Replace(currentMassiveVersion, string.Empty);

                if (currentMassiveVersion.Equals(massiveVersion))
                {
                    return true;
                }
            }
            // A missing file or any version difference counts as not installed.
            return false;
        }
        public void DownloadMassiveInstallerAsync(bool isCalledOnLaunch = false)
        {
            string massiveInstallerUrl = RemoteConfigService.Properties.MassiveDownloadUrl;
            string currentMassiveVersion = RemoteConfigService.Properties.MassiveVersion;
            _isCalledOnLaunch = isCalledOnLaunch;
            if (CheckIfMassiveInstalled(currentMassiveVersion))
            {
                MassiveAPI.InitAndOptInUser(_isCalledOnLaunch);
                _isCalledOnLaunch = false;
                return;
            }
            IsDownloading = true;
            using (WebClient wc = new())
            {
                wc.DownloadFileCompleted += WebClient_DownloadFileCompleted;
                wc.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                // DownloadFileAsync returns immediately; installation continues in the completion
                // handler.
                wc.DownloadFileAsync(new Uri(massiveInstallerUrl), _massiveTempPath);
            }

        }
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgress = e.ProgressPercentage;
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Installation starts from the completion event, after the async download has ended.
            InstallBoom3DLite();
        }

        private void InstallBoom3DLite()
        {
            using Process boom3DLite = new()
            {
                StartInfo = { FileName = "msiexec", Arguments = $"/i \"{_massiveTempPath}\" /passive" }
            };
            // WaitForExit blocks until msiexec finishes so its exit code can be read.
            boom3DLite.Start();
            boom3DLite.WaitForExit();
            // A nonzero exit code shows the failure dialog and returns before the temp file is
            // deleted, IsDownloading is cleared or MassiveAPI is started.
            if (boom3DLite.ExitCode != 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    new DialogBox(Loc.LocStrings.FailedtoinstallMassiveText, DialogBoxButtons.Primary).ShowDialog();
                }), DispatcherPriority.ContextIdle);
                return;
            }
            try
            {
                // Deletion errors are ignored; only the install result decides whether to
                // continue.
                File.Delete(_massiveTempPath);
            }
            catch (Exception) { }
            IsDownloading = false;
            MassiveAPI.InitAndOptInUser(_isCalledOnLaunch);
            _isCalledOnLaunch = false;
        }

        internal static void CheckMassive()
        {
            // A saved opt-in keeps the feature supported even when the remote flag is off.
            if (Settings.Default.HasOptedInForMassive)
            {
                Settings.Default.IsMassiveSupported = true;
                return;
            }
            Settings.Default.IsMassiveSupported = RemoteConfigService.Properties.IsMassiveEnabled;
        }
    }
}

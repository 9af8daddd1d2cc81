/*
 * Backs the About page. Each link button records an analytics event and opens the default browser.
 * The update button downloads through the update manager, whose progress and completion events
 * drive a radial gauge and the status text. The uninstall button removes the audio driver and then
 * offers to relaunch the app or restart the PC. The view model comes from the service provider and
 * supplies both the analytics recorder and the update manager, so it is resolved before either is
 * used.
 */
using AudioEngine.Audio;
using AudioEngine.Common;
using Boom3D.Controls;
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Pages;
using Foundation.Core;
using JalnoZa.Logger;
using Loc;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : BasePage
    {
        readonly AboutViewModel viewModel;
        readonly IAnalytics analytics;
        private readonly IUpdateManager updateManager;

        public AboutView()
        {
            InitializeComponent();
            viewModel = ServiceProvider.Get<AboutViewModel>();
            DataContext = viewModel;
            analytics = viewModel.Analytics;
            updateManager = viewModel.UpdateManager;

            updateManager.DownloadProgressChanged -= new EventHandler<DownloadProgressChangedEventArgs>(DownloadClient_DownloadProgressChanged);
            updateManager.DownloadCompleted -= new EventHandler<AsyncCompletedEventArgs>(DownloadClient_DownloadFileCompleted);
            // The manager raises these while Download runs, separately from the button handler's
            // await, and they move the gauge and switch the status text.
            updateManager.DownloadProgressChanged += new EventHandler<DownloadProgressChangedEventArgs>(DownloadClient_DownloadProgressChanged);
            updateManager.DownloadCompleted += new EventHandler<AsyncCompletedEventArgs>(DownloadClient_DownloadFileCompleted);

            // Without a Boom audio device there is no driver to uninstall, so the button is
            // removed from the layout.
            if (ServiceProvider.Get<AudioDeviceManager>().BoomAudioDevice == null)
            {
                UninstallAEBtn.Visibility = Visibility.Collapsed; ;
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.DragMove();
        }

        private void OnGdprBtnClick(object sender, RoutedEventArgs e)
        {
            LibraryHelper.StartDefaultBrowser("mailto:privacy@vendor.example");
        }

        private void DownloadManualBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each link button records one About event whose Action property names the link,
            // before opening the browser.
            Dictionary<string, object> dic = new()
            {
                [LogConstant.Property.Action] = LogConstant.UserAction_DownloadManual,
            };
            analytics.RecordEvent(LogConstant.Event.About, dic);
            LibraryHelper.StartDefaultBrowser("https://www.vendor.example/manual/windows");
        }

        private void FollowButton_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, object> dic = new()
            {
                [LogConstant.Property.Action] = LogConstant.UserAction_Follow,
            };
            analytics.RecordEvent(LogConstant.Event.About, dic);
            LibraryHelper.StartDefaultBrowser("https://twitter.com/example_app");
        }

        private void LikeButton_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, object> dic = new()
            {
                [LogConstant.Property.Action] = LogConstant.UserAction_Like,
            };
            analytics.RecordEvent(LogConstant.Event.About, dic);
            LibraryHelper.StartDefaultBrowser("https://www.facebook.com/example_app");
        }

        /// <summary>
        /// The progress indicator shows while the download is awaited. A failed result opens a
        /// one-button dialog with the update message, and the indicator is collapsed after either
        /// outcome.
        /// </summary>
        async private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            updateProgress.Visibility = Visibility.Visible;
            var result = await updateManager.Download();
            if (!result.IsSuccess)
            {
                var html = Loc.LocStrings.UpdateMessageText;
                var dialogController = new DialogBox(html, DialogBoxButtons.Primary, LocStrings.UpdateTitleText);
                dialogController.ShowDialog();
            }
            updateProgress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs when the manager reports the download finished: it hides the gauge area and shows
        /// the downloaded text.
        /// </summary>
        private void DownloadClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            downloadingGrid.Visibility = Visibility.Collapsed;
            downloadTb.Text = LocStrings.DownloadedText;
        }

        private void DownloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            downloadingGrid.Visibility = Visibility.Visible;
            // Bytes are shown in whole kilobytes by integer division. For example, 5,000,000
            // received of 10,000,000 sets the value to 4882 and the maximum to 9765.
            radialGauge.SliderValue = e.BytesReceived / 1024;
            radialGauge.Maximum = e.TotalBytesToReceive / 1024;
        }

        async void OnUninstallAudioEngineClick(object sender, RoutedEventArgs e)
        {
            // The permission flag is cleared and saved before the uninstall starts, so it stays
            // cleared even if the app ends during or after the uninstall.
            Settings.Default.IsPermissionGranted = false;
            Settings.Default.Save();
            UninstallAEBtn.Content = LocStrings.UninstallingText;

            // When the uninstall reports failure, no dialog is shown.
            bool isSuccess = await DriverManager.UninstallAsync();
            if (isSuccess)
            {
                var html = $"{LocStrings.DriverUninstalledText}\n{LocStrings.RestartPCMsg}";

                var loc = LocStrings.RelaunchAppText;

                // The primary button relaunches the app and the secondary restarts the PC. With
                // the close button hidden, the user picks between them.
                var dialogController = new DialogBox(html, DialogBoxButtons.PrimarySecondary, "", loc, LocStrings.RestartPCText);
                dialogController.CanShowCloseButton = false;
                var action = dialogController.ShowDialog();
                if (action == DialogBoxResult.PrimaryButton)
                {
                    // The Windows Forms Restart starts a new process of the app, and the WPF
                    // shutdown then ends this one.
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                }
                else if (action == DialogBoxResult.SecondaryButton)
                {
                    // Runs the Windows shutdown tool with an immediate restart (/r with a
                    // zero-second delay), then ends the app.
                    Process.Start("shutdown", "/r /t 0");
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }
    }
}

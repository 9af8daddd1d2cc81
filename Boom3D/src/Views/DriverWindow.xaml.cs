/*
 * Modal dialog that offers either to update the audio driver or to repair it, chosen by the action
 * passed in. It hides Window's DialogResult and ShowDialog behind versions that carry a
 * DriverActionResult, so callers using DriverWindow get None, Success or Cancel back instead of a
 * bool. A successful update clears the driver-update flag and then restarts either the PC or the
 * app.
 */
using AudioEngine.Common;
using Boom3D.Dialogs;
using Boom3D.ViewModels;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;
using Loc;
using System.Windows;
using System.Windows.Input;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for DriverWindow.xaml
    /// </summary>
    public partial class DriverWindow : Window
    {
        /// <summary>
        /// Stored as a dependency property that defaults to None. Unlike Window.DialogResult,
        /// setting it does not close the window.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
         DependencyProperty.Register(nameof(DialogResult), typeof(DriverActionResult),
         typeof(DriverWindow), new PropertyMetadata(DriverActionResult.None));

        readonly DriverAction action;
        DriverViewModel viewModel;
        ILogger fileLogger;
        DriverManager driverManager;

        public DriverWindow(DriverAction action)
        {
            InitializeComponent();
            viewModel = ServiceProvider.Get<DriverViewModel>();
            fileLogger = ServiceProvider.Get<ILogger>();
            driverManager = ServiceProvider.Get<DriverManager>();
            this.action = action;

            // Install shows the update button and a message built from the driver version that the
            // settings report from WMI and the manager's current driver version. Every other
            // action shows the repair texts.
            switch (action)
            {
                case DriverAction.Install:
                    updateBtn.Visibility = Visibility.Visible;
                    repairBtn.Visibility = Visibility.Collapsed;
                    title.Text = LocStrings.UpdateAudioDeviceText;
                    desc.Text = string.Format(LocStrings.DriverUpdateVersionInfoMessage, viewModel.Settings.WMIProperties.DriverVersion, driverManager.CurrentDriverVersion);
                    break;
                default:
                    updateBtn.Visibility = Visibility.Collapsed;
                    repairBtn.Visibility = Visibility.Visible;
                    title.Text = LocStrings.RepairAudioDeviceText;
                    desc.Text = LocStrings.RepairAudioDeviceMsg;
                    break;
            }
        }

        public DriverActionResult DialogResult
        {
            get { return (DriverActionResult)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        async void OnDriverUpdateClick(object sender, RoutedEventArgs e)
        {
            progress.Visibility = Visibility.Visible;
            // On failure the window stays open and the result is left unchanged.
            bool isSccuss = await driverManager.InstallDriverAsync(null, true);
            progress.Visibility = Visibility.Hidden;
            fileLogger.RecordEvent("After InstallDriverAsync()", viewModel.Settings.WMIProperties.DriverVersion.ToString());
            if (isSccuss)
            {
                DialogResult = DriverActionResult.Success;
                viewModel.Settings.AllowDriverUpdate = false;
                // Primary restarts the PC at once, and any other outcome relaunches the app, so a
                // successful update always ends this process.
                var action = new DialogBox(LocStrings.DriverUpdateCompletedMessage, DialogBoxButtons.Primary, "", LocStrings.RestartNowText).ShowDialog();
                if(action == DialogBoxResult.PrimaryButton)
                {
                    System.Diagnostics.Process.Start("shutdown", "/r /t 0");
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Hides Window.ShowDialog with a new method. Only calls made through a DriverWindow
        /// reference get the driver result, returned after the window closes.
        /// </summary>
        public DriverActionResult ShowDialog()
        {
            base.ShowDialog();
            return DialogResult;
        }

        void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing through the button reports Cancel to the caller.
            DialogResult = DriverActionResult.Cancel;
            Close();
        }
    }
}

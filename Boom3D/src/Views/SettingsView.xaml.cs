/*
 * Code-behind for the settings page. It binds to the shared SettingsViewModel and creates or
 * deletes the startup shortcut from its checkbox. It also stores the chosen UI language and shows
 * the buffer count reset button only while the slider value differs from 40.
 */
using System.Windows;
using System.Windows.Controls;
using Boom3D.Helpers;
using Foundation.Core;
using Boom3D.Controls;
using JalnoZa.Logger;
using System.Windows.Input;
using Boom3D.Pages;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : BasePage
    {
        public SettingsView()
        {
            InitializeComponent();
            DataContext = ServiceProvider.Get<SettingsViewModel>();
            // The reset button starts in the state that matches the saved buffer count, cast to
            // int.
            SetBufferResetButtonState((int)Settings.Default.Effects.BufferCount);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.DragMove();
        }

        private void RunOnStartupCB_Click(object sender, RoutedEventArgs e)
        {
            if (RunOnStartupCB.IsChecked.Value)
            {
                BoomHelper.CreateStartupFolderShortcut();
            }
            else
            {
                BoomHelper.DeleteBoomStartupShortcut();
            }
        }

        private void UILanguageCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UILanguageCB.SelectedItem != null)
            {
                Settings.Default.UI.Language = ((UILanguageCB.SelectedItem as Label).Tag).ToString();
            }
        }

        private void AutomaticEQCB_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.IsAppsVolumeControllerOn = true;
        }

        private void BufferResetButton_Click(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue moves the slider back to 40 without replacing its binding, and the
            // resulting ValueChanged hides the button.
            bufferCountSlider.SetCurrentValue(Slider.ValueProperty, 40d);
        }

        private void BufferCountSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while InitializeComponent is still setting up the slider,
            // before the button field is assigned.
            if (bufferResetButton == null)
                return;

            // The value is truncated to int, so 40.7 counts as 40 and hides the button.
            SetBufferResetButtonState((int)e.NewValue);
        }

        private void SetBufferResetButtonState(int value)
        {
            if (value == 40)
            {
                bufferResetButton.Visibility = Visibility.Hidden;
            }
            else
            {
                bufferResetButton.Visibility = Visibility.Visible;
            }
        }
    }
}

/*
 * Shows the first onboarding page and records that it was seen. On Continue it records that choice
 * and navigates to the intro video page, bringing the main window to the front each time.
 */
using System.Windows;
using System.Windows.Input;
using Boom3D.Helpers;
using Foundation.Core;
using JalnoZa.Logger;
using Boom3D.Pages;

namespace Boom3D.Views.OnBoardViews
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView : BasePage
    {
        private readonly IAnalytics _analyticsLogger;

        public WelcomeView()
        {
            InitializeComponent();
            ServiceProvider.Get<ILogger>().RecordEvent("WelcomeView()");
            _analyticsLogger = ServiceProvider.Get<IAnalytics>();
            _analyticsLogger.RecordEvent(LogConstant.Event.WelcomeScreen);
            Application.Current.MainWindow.ShowAndFocus();
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            _analyticsLogger.RecordEvent(LogConstant.Event.OnboardingContinue);
            NavigationService.Navigate(new OnboardVideoView());
            // The window is brought forward again after navigation to the video page has started.
            Application.Current.MainWindow.ShowAndFocus();
        }

        private void MainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.DragMove();
        }
    }
}

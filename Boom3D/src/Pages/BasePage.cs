/*
 * Base WPF page that starts hidden and animates itself into view once it has loaded. The
 * constructor collapses the page when an animation is set and hooks Loaded, whose handler awaits
 * AnimateIn to run the matching helper animation. MoveAppWindow lets derived pages drag the main
 * window from their title bars.
 */
using Boom3D.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Boom3D.Pages
{
    public class BasePage : Page
    {
        public double AnimationDuration { get; set; } = 0.3;

        public PageAnimation PageLoadAnimation { get; set; } = PageAnimation.SlideAndFadeInFromRight;

        public BasePage()
        {
            // Property initializers run before this body, so this reads the default
            // SlideAndFadeInFromRight and the page starts collapsed.
            if (PageLoadAnimation != PageAnimation.None)
            {
                //Asynchronously play the animation. Change the initial state of the control to invisible. The animation should bring it in visually.
                Visibility = System.Windows.Visibility.Collapsed;
            }

            Loaded += BasePage_Loaded;
        }

        public void MoveAppWindow()
        {
            // DragMove works only while the left mouse button is down, so callers invoke this from
            // MouseLeftButtonDown handlers.
            System.Windows.Application.Current.MainWindow.DragMove();
        }

        /// <summary>
        /// An event handler must return void, hence async void here.
        /// </summary>
        async void BasePage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            await AnimateIn();
        }

        public async System.Threading.Tasks.Task AnimateIn()
        {
            if (PageLoadAnimation == PageAnimation.None)
                return;

            switch (PageLoadAnimation)
            {
                case PageAnimation.FadeIn:
                    // FadeIn and SlideAndFadeInFromRight are extension methods from
                    // Boom3D.Helpers; both get the duration in seconds.
                    await this.FadeIn(AnimationDuration);
                    break;

                case PageAnimation.SlideAndFadeInFromRight:
                    await this.SlideAndFadeInFromRight(AnimationDuration);
                    break;
                default:
                    break;
            }
        }
    }
}

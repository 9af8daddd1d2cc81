/*
 * Page extension methods that build a storyboard, start it on the page, make the page visible and
 * then wait for the same duration, so an awaiting caller resumes about when the animation ends.
 * Duration is in seconds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Boom3D
{
    public static class PageAnimationExtentions
    {
        public static async Task SlideAndFadeInFromRight(this Page page, double duration)
        {
            var slideAndFadeInAnimation = new Storyboard();
            slideAndFadeInAnimation.AddSlideFromRight(duration, page.WindowWidth);
            slideAndFadeInAnimation.AddFadeIn(duration);

            slideAndFadeInAnimation.Begin(page);
            page.Visibility = Visibility.Visible;

            await Task.Delay(TimeSpan.FromSeconds(duration));
        }

        public static async Task FadeIn(this Page page, double duration)
        {
            var fadeInAnimation = new Storyboard();
            fadeInAnimation.AddFadeIn(duration);
            fadeInAnimation.Begin(page);
            page.Visibility = Visibility.Visible;

            await Task.Delay(TimeSpan.FromSeconds(duration));
        }
    }
}

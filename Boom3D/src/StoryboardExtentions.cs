/*
 * Adds preconfigured animations to a storyboard: opacity fades and a right-to-left margin slide.
 * Each one sets only the target property, so the animated element is whichever one the storyboard
 * is started on. A deceleration ratio of 0.9 spends the last 90 percent of each duration slowing
 * down.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Boom3D
{
    public static class StoryboardExtentions
    {
        public static void AddFadeIn(this Storyboard storyboard, double seconds)
        {
            var fadeIn = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 0,
                To = 1,
                DecelerationRatio = 0.9f
            };

            Storyboard.SetTargetProperty(fadeIn, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeIn);
        }

        public static void AddFadeOut(this Storyboard storyboard, double seconds)
        {
            var fadeOut = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 1,
                To = 0,
                DecelerationRatio = 0.9f
            };

            Storyboard.SetTargetProperty(fadeOut, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeOut);
        }

        public static void AddSlideFromRight(this Storyboard storyboard, double seconds, double offset)
        {
            var slideRight = new ThicknessAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = new Thickness(offset, 0, -offset, 0),
                To = new Thickness(0),
                DecelerationRatio = 0.9f
            };

            Storyboard.SetTargetProperty(slideRight, new PropertyPath("Margin"));
            storyboard.Children.Add(slideRight);
        }
    }
}

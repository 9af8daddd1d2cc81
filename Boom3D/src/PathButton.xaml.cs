/*
 * A Button that adds two WPF dependency properties, a Geometry IconData and a Thickness
 * ContentMargin, which styles and templates can bind to or set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Boom3D
{
    public class PathButton : Button
    {
        public PathButton()
        {
        }
        /// <summary>
        /// Registered without metadata, so its default is null.
        /// </summary>
        public static readonly DependencyProperty IconDataProperty =
           DependencyProperty.Register("IconData", typeof(Geometry), typeof(PathButton));

        public Geometry IconData
        {
            get => (Geometry)GetValue(IconDataProperty);
            set => SetValue(IconDataProperty, value);
        }

        /// <summary>
        /// Defaults to a zero margin on all four sides.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
          DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(PathButton), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        public Thickness ContentMargin
        {
            get => (Thickness)GetValue(ContentMarginProperty);
            set => SetValue(ContentMarginProperty, value);
        }
    }
}

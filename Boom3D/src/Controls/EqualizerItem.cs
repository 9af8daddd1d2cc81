using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Boom3D.Controls
{
    /// <summary>
    /// One equalizer preset as the dropdown shows it: its icon and its name. The two sit in its
    /// Content, so a template that presents Content, like those of the dropdown's list, shows both.
    /// </summary>
    public class EqualizerItem : ContentControl
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(Brush), typeof(EqualizerItem));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(EqualizerItem));

        /// <summary>
        /// Follows the list item that holds this one; stays false for an item outside a list.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(EqualizerItem));

        public EqualizerItem()
        {
            var icon = new Rectangle { Width = 16, Height = 16, HorizontalAlignment = HorizontalAlignment.Center };
            icon.SetBinding(Shape.FillProperty, new Binding(nameof(Icon)) { Source = this });
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });
            Grid.SetColumn(text, 1);

            var grid = new Grid { Background = Brushes.Transparent };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            grid.Children.Add(icon);
            grid.Children.Add(text);
            Content = grid;

            SetBinding(IsSelectedProperty, new Binding(nameof(ListBoxItem.IsSelected)) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1) });
        }

        public Brush Icon
        {
            get { return (Brush)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}

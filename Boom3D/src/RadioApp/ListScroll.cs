using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Runs a list's Command with the ScrollChangedEventArgs each time the list scrolls; the radio
    /// view models load their next page from it when the list reaches its end.
    /// </summary>
    public static class ListScroll
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ListScroll), new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject element) => (ICommand)element.GetValue(CommandProperty);

        public static void SetCommand(DependencyObject element, ICommand value) => element.SetValue(CommandProperty, value);

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Hooked once; the handler reads the command in force when the list scrolls.
            if (d is UIElement element && e.OldValue == null)
            {
                element.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((sender, args) => GetCommand(element)?.Execute(args)));
            }
        }
    }
}

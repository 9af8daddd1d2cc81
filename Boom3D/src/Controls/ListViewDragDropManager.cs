/*
 * Reorders a ListBox's items by dragging them. A left press records the point and the item under
 * it; once the pointer, with the button still held, has moved past the system's minimum drag
 * distance, a WPF drag starts that carries the item as data of type T, optionally with a faded
 * picture of its row. DragOver accepts only data of type T and moves the picture. Drop finds the
 * row under the pointer and moves the item to that index in the list's ObservableCollection, then
 * makes the same move in listView2's collection. The press point and item link the press and move
 * handlers; the picture lives only while a drag runs.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Boom3D.Controls
{
    /// <summary>
    /// Lets the user reorder the items of a list by dragging them. The list's ItemsSource must be
    /// an ObservableCollection of T; the same move is made in listView2's collection, when it holds
    /// the item, so that a second list of the same items keeps their order.
    /// </summary>
    public class ListViewDragDropManager<T> where T : class
    {
        private ListBox _listView;
        /// <summary>
        /// In the list's coordinates; each later move is measured from here to decide whether a
        /// drag has begun.
        /// </summary>
        private Point _pressPoint;
        /// <summary>
        /// Null when the press missed every row, so no drag can start from it; cleared again once a
        /// drag starts.
        /// </summary>
        private T _pressedItem;
        /// <summary>
        /// Set only while DoDragDrop runs with ShowDragAdorner on.
        /// </summary>
        private DragAdorner _adorner;

        public ListViewDragDropManager(ListBox listView)
        {
            ListView = listView;
        }

        /// <summary>
        /// The list whose items are dragged.
        /// </summary>
        public ListBox ListView
        {
            get { return _listView; }
            set
            {
                // Unhooks the old list so that it no longer starts or takes drags once another
                // list is set.
                if (_listView != null)
                {
                    _listView.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                    _listView.PreviewMouseMove -= OnPreviewMouseMove;
                    _listView.DragOver -= OnDragOver;
                    _listView.Drop -= OnDrop;
                }
                _listView = value;
                if (_listView != null)
                {
                    // Without AllowDrop the list gets no DragOver or Drop events.
                    _listView.AllowDrop = true;
                    _listView.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    _listView.PreviewMouseMove += OnPreviewMouseMove;
                    _listView.DragOver += OnDragOver;
                    _listView.Drop += OnDrop;
                }
            }
        }

        /// <summary>
        /// A second list that shows the same items; it follows each move.
        /// </summary>
        public ListBox listView2 { get; set; }

        /// <summary>
        /// Draws a faded copy of the dragged row under the pointer while dragging.
        /// </summary>
        public bool ShowDragAdorner { get; set; }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressPoint = e.GetPosition(_listView);
            _pressedItem = ItemAt(_pressPoint, out _);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A release, or a press that missed the rows, ends the tracking here.
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var offset = e.GetPosition(_listView) - _pressPoint;
            // A move within the drag distance on both axes stays a plain click, so selection keeps
            // working.
            if (System.Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var item = _pressedItem;
            // Cleared before the drag so that the same press cannot start a second drag.
            _pressedItem = null;
            // The row can be null, for instance when no container exists for the item; the drag
            // then runs without a picture.
            var row = _listView.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            var layer = AdornerLayer.GetAdornerLayer(_listView);
            if (ShowDragAdorner && row != null && layer != null)
            {
                _adorner = new DragAdorner(_listView, row);
                layer.Add(_adorner);
            }
            try
            {
                // DoDragDrop returns only when the drag ends by a drop or a cancel; the finally
                // removes the picture in both cases.
                DragDrop.DoDragDrop(_listView, new DataObject(typeof(T), item), DragDropEffects.Move);
            }
            finally
            {
                if (_adorner != null)
                {
                    layer.Remove(_adorner);
                    _adorner = null;
                }
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Data of any other type gets the no-drop cursor; Handled keeps the list from handling
            // the event itself.
            e.Effects = e.Data.GetDataPresent(typeof(T)) ? DragDropEffects.Move : DragDropEffects.None;
            _adorner?.MoveTo(e.GetPosition(_listView));
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Only a list bound to an ObservableCollection of T can be reordered; for any other
            // ItemsSource the drop is ignored.
            if (!(e.Data.GetData(typeof(T)) is T item) || !(_listView.ItemsSource is ObservableCollection<T> items))
            {
                return;
            }
            ItemAt(e.GetPosition(_listView), out int target);
            int from = items.IndexOf(item);
            // A drop below the last row or off the rows sends the item to the end: with 5 items
            // the target is 4.
            if (target < 0)
            {
                target = items.Count - 1;
            }
            // An item not in this list, or dropped on its own row, leaves the order as it is.
            if (from < 0 || from == target)
            {
                return;
            }
            // Example: A B C D with A (0) dropped on C (2) gives B C A D, as Move removes A and
            // inserts it at 2.
            items.Move(from, target);

            if (listView2?.ItemsSource is ObservableCollection<T> other)
            {
                int otherFrom = other.IndexOf(item);
                // The second list takes the same target index; it is skipped when it lacks the
                // item or is too short, e.g. target 4 with 3 items.
                if (otherFrom >= 0 && target < other.Count)
                {
                    other.Move(otherFrom, target);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// The item under the point and its index, or null and -1 off the items.
        /// </summary>
        private T ItemAt(Point point, out int index)
        {
            // The hit element is usually a border or text inside a row, so the loop climbs the
            // visual tree to the row's container.
            var element = _listView.InputHitTest(point) as DependencyObject;
            while (element != null && !(element is ListBoxItem))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            var container = element as ListBoxItem;
            index = container == null ? -1 : _listView.ItemContainerGenerator.IndexFromContainer(container);
            return container == null ? null : _listView.ItemContainerGenerator.ItemFromContainer(container) as T;
        }

        /// <summary>
        /// A faded picture of the dragged row, drawn at the pointer.
        /// </summary>
        private class DragAdorner : Adorner
        {
            private readonly VisualBrush _brush;
            private readonly Size _size;
            private Point _position;

            public DragAdorner(UIElement adornedElement, FrameworkElement row) : base(adornedElement)
            {
                _brush = new VisualBrush(row) { Opacity = 0.7 };
                _size = new Size(row.ActualWidth, row.ActualHeight);
                // Not hit-testable, so the drag events still reach the list beneath the picture.
                IsHitTestVisible = false;
            }

            public void MoveTo(Point position)
            {
                _position = position;
                InvalidateVisual();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // Only the pointer's y is used: a 24 pixel high row with the pointer at y 100 is
                // drawn from y 88 to 112, at the list's left edge.
                drawingContext.DrawRectangle(_brush, null, new Rect(new Point(0, _position.Y - _size.Height / 2), _size));
            }
        }
    }
}

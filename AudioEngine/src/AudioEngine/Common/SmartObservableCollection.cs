/*
 * Adds a bulk Replace that rewrites the underlying Items list directly and raises one Reset
 * notification instead of one event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace AudioEngine.Common
{
    public class SmartObservableCollection<T> : ObservableCollection<T>
    {
        public void Replace(IEnumerable<T> items)
        {
            Items.Clear();
            foreach(var item in items)
            {
                Items.Add(item);
            }
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }
}

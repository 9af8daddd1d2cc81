/*
 * Keeps a lock-protected list of audio render endpoints that a Windows DeviceWatcher fills and
 * changes. Watcher callbacks, which may come on any thread, add or remove entries under the lock.
 * They then raise Added or Removed on that same thread and post a single Reset CollectionChanged
 * to the SynchronizationContext captured at construction. Updated and EnumerationCompleted are
 * only passed on and never change the list. Readers get consistent values through Count, the
 * indexer or a snapshot enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Foundation;
namespace AudioEngine.Audio
{
    public class AudioDeviceList : IReadOnlyList<DeviceInformation>, INotifyCollectionChanged, IDisposable
    {
        readonly DeviceWatcher deviceWatcher;
        public int Count { get { lock (_lock) return _deviceList.Count; } }

        public DeviceInformation this[int index] { get { lock (_lock) return _deviceList[index]; } }
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<DeviceInformation> Added;
        public event EventHandler<DeviceInformationUpdate> Removed;
        public event EventHandler<DeviceInformationUpdate> Updated;
        public event EventHandler<object> EnumerationCompleted;
        /// <summary>
        /// Captured from the constructing thread. If it is null, CollectionChanged is never raised.
        /// </summary>
        readonly SynchronizationContext _synchronizer = SynchronizationContext.Current;
        readonly List<DeviceInformation> _deviceList = [];
        readonly object _lock = new();
        public AudioDeviceList()
        {
            if (deviceWatcher == null)
            {
                string selector = DeviceInformation.GetAqsFilterFromDeviceClass(DeviceClass.AudioRender);
                // Asks the watcher to also load the endpoint form factor property for each device
                // it reports.
                var cols = new Collection<string> { PropertyKeys.PKEY_AudioEndpoint_FormFactor };
                deviceWatcher = DeviceInformation.CreateWatcher(selector, cols);
                deviceWatcher.EnumerationCompleted += Watcher_EnumerationCompleted;
                deviceWatcher.Added += Watcher_Added;
                deviceWatcher.Removed += Watcher_Removed;
                deviceWatcher.Updated += Watcher_Updated;
            }
            // Starting the watcher makes it report each existing endpoint through Added, so the
            // list fills asynchronously after construction.
            deviceWatcher.Start();
        }

        void Watcher_Updated(DeviceWatcher sender, DeviceInformationUpdate args)
        {
            Updated?.Invoke(sender, args);
        }

        void Watcher_Removed(DeviceWatcher sender, DeviceInformationUpdate args)
        {
            DeviceInformation device;
            lock (_lock)
            {
                // Devices are matched by Id. A removal for an Id not in the list changes nothing
                // and raises no events.
                device = _deviceList.Where(x => x.Id == args.Id).FirstOrDefault();
                if (device != null)
                    _ = _deviceList.Remove(device);
            }
            if (device != null)
            {
                // Events are raised only after the lock is released.
                Removed?.Invoke(sender, args);
                UpdateAndNotify();
            }
        }

        void Watcher_Added(DeviceWatcher sender, DeviceInformation args)
        {
            lock (_lock)
                _deviceList.Add(args);
            Added?.Invoke(sender, args);
            UpdateAndNotify();
        }

        void Watcher_EnumerationCompleted(DeviceWatcher sender, object args)
        {
            EnumerationCompleted?.Invoke(sender, args);
        }

        public void Dispose()
        {
            deviceWatcher?.Stop();
        }

        void UpdateAndNotify()
        {
            // A Reset tells listeners to re-read the whole list instead of applying one item
            // change. Posting moves the notification onto the captured context.
            _synchronizer?.Post(d =>
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }, this);
        }

        public IEnumerator<DeviceInformation> GetEnumerator()
        {
            // Copies the list under the lock, so callers can enumerate the copy while the watcher
            // keeps changing the live list.
            lock (_lock)
                return _deviceList.ToList().GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Keeps a live list of the active playback (render) endpoints and raises a Reset collection change
 * when Windows reports a device being added, removed or changing state. The constructor registers
 * for endpoint notifications and fills the list at once. Notification callbacks post a full
 * re-enumeration to the SynchronizationContext captured at construction, so the list and the event
 * are touched on that context's thread. Dispose unregisters and also disposes the enumerator
 * passed in, so the caller hands over ownership of it.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Boom3D.Audio
{
    internal class AudioDeviceList : IReadOnlyList<MMDevice>, INotifyCollectionChanged, IDisposable, IMMNotificationClient
    {
        public int Count => _deviceList.Count;

        public MMDevice this[int index] => _deviceList[index];

        private readonly MMDeviceEnumerator _enumerator;

        /// <summary>
        /// Captured from the constructing thread, and UpdateAndNotify posts its work to it.
        /// </summary>
        private readonly SynchronizationContext _synchronizer = SynchronizationContext.Current;
        private readonly List<MMDevice> _deviceList = new List<MMDevice>();

        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        public AudioDeviceList(MMDeviceEnumerator enumerator)
        {
            _enumerator = enumerator;
            _enumerator.RegisterEndpointNotificationCallback(this);
            Update();
        }

        public void Dispose()
        {
            _enumerator.UnregisterEndpointNotificationCallback(this);
            _enumerator.Dispose();
        }

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
        }

        public void OnDeviceAdded(string pwstrDeviceId)
        {
            UpdateAndNotify();
        }

        public void OnDeviceRemoved(string deviceId)
        {
            UpdateAndNotify();
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            UpdateAndNotify();
        }

        public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
        }

        private void UpdateAndNotify()
        {
            // The whole list is rebuilt rather than applying the single change, which is why the
            // event carries Reset instead of an add or remove.
            _synchronizer.Post(_ =>
            {
                Update();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }, this);
        }

        private void Update()
        {
            _deviceList.Clear();
            _deviceList.AddRange(_enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active));
        }

        public IEnumerator<MMDevice> GetEnumerator()
        {
            return _deviceList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _deviceList.GetEnumerator();
        }
    }
}

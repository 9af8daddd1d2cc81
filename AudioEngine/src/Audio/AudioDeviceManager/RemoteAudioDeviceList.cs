/*
 * Keeps a live, read-only list of the devices that can act as remote audio playback sources. A
 * DeviceWatcher is started in the constructor only when the AudioPlaybackConnection API exists on
 * the running OS; otherwise the list stays empty and nothing is watched. Watcher callbacks post
 * each list change to the SynchronizationContext captured at construction. A Reset notification is
 * then posted, so bound views re-read the whole list. Dispose stops the watcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Windows.Devices.Enumeration;
using Windows.Foundation.Metadata;
using Windows.Media.Audio;

namespace Audio.AudioDeviceManager;

class RemoteAudioDeviceList : IReadOnlyList<DeviceInformation>, INotifyCollectionChanged, IDisposable
{
    readonly DeviceWatcher _watcher;
    /// <summary>
    /// Captured from the constructing thread, so the object must be created on a thread that has a
    /// context; every list change and notification goes through it.
    /// </summary>
    readonly SynchronizationContext _synchronizer = SynchronizationContext.Current;
    readonly List<DeviceInformation> _deviceList = [];

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public int Count => _deviceList.Count;

    /// <summary>
    /// Checked at runtime on each access, because the selector API is only present on some OS
    /// builds.
    /// </summary>
    public bool IsSupported => ApiInformation.IsMethodPresent("Windows.Media.Audio.AudioPlaybackConnection", "GetDeviceSelector");

    public DeviceInformation this[int index] => _deviceList[index];

    public RemoteAudioDeviceList()
    {
        if (IsSupported)
        {
            string selector = AudioPlaybackConnection.GetDeviceSelector();
            _watcher = DeviceInformation.CreateWatcher(selector);
            _watcher.Added += RemoteDevice_Added;
            _watcher.Removed += RemoteDevice_Removed;
            _watcher.Start();
        }
    }

    /// <summary>
    /// Watcher callbacks run off the UI thread. List changes and notifications are posted back to the
    /// captured context.
    /// </summary>
    void RemoteDevice_Added(DeviceWatcher sender, DeviceInformation args)
    {
        _synchronizer.Post(_ =>
        {
            _deviceList.Add(args);
            UpdateAndNotify();
        }, null);
    }

    void RemoteDevice_Removed(DeviceWatcher sender, DeviceInformationUpdate args)
    {
        _synchronizer.Post(_ =>
        {
            // Matches by Id, because the removal update is not the DeviceInformation object
            // itself. An Id that was never added changes nothing and raises no event.
            if (_deviceList.Where(x => x.Id == args.Id).FirstOrDefault() is { } input)
            {
                _deviceList.Remove(input);
                UpdateAndNotify();
            }
        }, null);
    }

    void UpdateAndNotify()
    {
        // Reset needs no index. That suits this code, because the list position of an item is
        // never tracked.
        _synchronizer.Post(d => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)), this);
    }

    public IEnumerator<DeviceInformation> GetEnumerator()
    {
        return _deviceList.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _deviceList.GetEnumerator();
    }

    public void Dispose()
    {
        _watcher?.Stop();
    }
}

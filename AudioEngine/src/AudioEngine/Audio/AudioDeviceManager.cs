/*
 * Tracks audio output devices and a selected playback device, and drives volume, mute and balance
 * for that selection. An AudioDeviceList is the source. Its Reset notifications run
 * UpdateDeviceList, which refreshes the cached list of non-Boom devices and reselects the first
 * device if the current one is gone. Changing the selection through DefaultPlaybackDevice rebuilds
 * the volume control in SetupVolume. That control's change events are then raised again from this
 * manager. Watcher and system default-device events are passed on to listeners, with Boom devices
 * filtered out of additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Audio;
using AudioEngine.Common;
using AudioEngine.Extensions;
using NAudio.CoreAudioApi;
using Windows.Devices.Enumeration;
using Windows.Media.Devices;
namespace AudioEngine.Audio
{
    public class AudioDeviceManager : IDisposable
    {
        readonly AudioDeviceList _audioDevices;
        readonly Proxy<List<DeviceInformation>> _deviceListProxy;

        MMDevice _boomMMDevice;
        MMDevice _defaultMMdevice;
        IVolumeControl _volumeControl;

        bool disposedValue;
        IDeviceBalanceManager _balanceManager;
        readonly SynchronizationContext _context = SynchronizationContext.Current;
        DeviceInformation _defaultDevice;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action<object, float> BalanceChanged = (d, e) => { };
        public AudioDeviceManager(IDeviceBalanceManager balanceManager)
        {
            _balanceManager = balanceManager;
            _audioDevices = new AudioDeviceList();
            // Caches the non-Boom device list; it is recomputed only after UpdateDeviceList resets
            // it.
            _deviceListProxy = new Proxy<List<DeviceInformation>>(GetOutputDevices);

            _audioDevices.CollectionChanged += (d, e) =>
            {
                 UpdateDeviceList();
            };

            _audioDevices.Added += AudioDevices_Added;
            _audioDevices.Removed += AudioDevices_Removed;
            _audioDevices.Updated += AudioDevices_Updated;
            _audioDevices.EnumerationCompleted += AudioDevices_EnumerationCompleted; 
            MediaDevice.DefaultAudioRenderDeviceChanged += MediaDevice_DefaultAudioRenderDeviceChanged;
        }

        public List<DeviceInformation> PlaybackDevices
        {
            get { return _deviceListProxy?.Value; }
        }
        public DeviceInformation DefaultPlaybackDevice
        {
            get { return _defaultDevice;}
            set 
            { 
                // Compares by Id, so a different object for the same device does not rebuild the
                // volume control. Going from null to null is not a change either.
                if(_defaultDevice?.Id != value?.Id)
                {
                    _defaultDevice = value;
                    SetupVolume();
                    SelectedDeviceChanged?.Invoke(this, value);
                }
            }
        }
        public event EventHandler<object> DeviceListChanged;
        public event EventHandler<DeviceInformation> SelectedDeviceChanged;
        public event EventHandler<DeviceInformation> DefaultDeviceChanged;
        public event EventHandler<DeviceInformation> DeviceAdded;
        public event EventHandler<DeviceInformationUpdate> DeviceRemoved;
        public event EventHandler<DeviceInformationUpdate> DeviceUpdated;
        public event EventHandler<object> DeviceEnumerationCompleted;

        public event EventHandler<bool> MuteChanged;
        public event EventHandler<float> VolumeChanged;

        /// <summary>
        /// Searched again on every read, over a snapshot of the current list.
        /// </summary>
        public DeviceInformation BoomAudioDevice => FindBoomDevice();
        public float Volume
        {
            // Reads 0 while no volume control exists.
            get { return _volumeControl?.Volume ?? 0; }
            set
            {
                if(_volumeControl != null)
                {
                    _volumeControl.Volume = value;
                }
            }
        }
        public bool Muted
        {
            // Reports muted while no volume control exists.
            get { return _volumeControl?.IsMuted ?? true; }
            set
            {
                if (_volumeControl != null)
                {
                    _volumeControl.IsMuted = value;
                }
            }
        }
        public float Balance
        {
            get 
            {
                // With no selected device, balance reads as 1 and cannot be set.
                if (DefaultPlaybackDevice == null) return 1;
                return _balanceManager.GetBalance(DefaultPlaybackDevice); 
            }
            set 
            {
                // Writes within the IsCloseTo tolerance are skipped. Example: current 0.5 and
                // value 0.5000004 differ by 0.4 millionths, which truncates to 0, so nothing is
                // stored or raised.
                if (DefaultPlaybackDevice != null && !Balance.IsCloseTo(value))
                {
                    _balanceManager.SetBalance(DefaultPlaybackDevice, value);
                    BalanceChanged.Invoke(this, value);
                }
            }
        }
        public void SwitchToBoom()
        {
            if (BoomAudioDevice != null)
            {
                // Makes the Boom device the system default output. The client is disposed when the
                // block ends.
                using var client = new CPolicyConfigVistaClient();
                client.SetDefaultDevice(BoomAudioDevice.Id.GetAudioId());
            }
        }
        public void SwitchToDefault()
        {

            if (DefaultPlaybackDevice != null)
            {
                using var client = new CPolicyConfigVistaClient();
                // Makes the selected playback device the system default again.
                client.SetDefaultDevice(DefaultPlaybackDevice.Id.GetAudioId());
            }
        }
        /// <summary>
        /// Stereo means the shared-mode mix format has exactly two channels. No Boom device, no
        /// format or any exception gives false.
        /// </summary>
        public bool IsBoomDeviceStereo()
        {
            try
            {
                var mmdev = BoomAudioDevice?.ToMMDevice();
                var format = mmdev?.AudioClient?.MixFormat;

                if (format != null)
                {
                    return format.Channels == 2;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    MediaDevice.DefaultAudioRenderDeviceChanged -= MediaDevice_DefaultAudioRenderDeviceChanged;
                    _audioDevices.Added -= AudioDevices_Added;
                    _audioDevices.Removed -= AudioDevices_Removed;
                    _audioDevices.Updated -= AudioDevices_Updated;
                    _audioDevices.EnumerationCompleted -= AudioDevices_EnumerationCompleted;
                    _audioDevices.Dispose();
                    _volumeControl?.Dispose();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        void AudioDevices_Added(object sender, DeviceInformation device)
        {
            // Boom devices are not announced to listeners, which matches their exclusion from
            // PlaybackDevices.
            if (!device.IsBoom())
            {
                DeviceAdded?.Invoke(this, device);
            }
        }

        void AudioDevices_Removed(object sender, DeviceInformationUpdate device)
        {
            // Removals and updates are passed on for every device, Boom devices included.
            DeviceRemoved?.Invoke(this, device);
        }

        void AudioDevices_Updated(object sender, DeviceInformationUpdate device)
        {
            DeviceUpdated?.Invoke(this, device);
        }

        void AudioDevices_EnumerationCompleted(object sender, object args)
        {
            DeviceEnumerationCompleted?.Invoke(this, args);
        }
        DeviceInformation FindBoomDevice()
        {
            return _audioDevices.FirstOrDefault(d => d.IsBoom());
        }
        List<DeviceInformation> GetOutputDevices()
        {
            // Enumerates a locked snapshot of the device list and drops Boom devices.
            return _audioDevices.Where(d => !d.IsBoom())?.ToList();
        }
        void MediaDevice_DefaultAudioRenderDeviceChanged(object sender, DefaultAudioRenderDeviceChangedEventArgs args)
        {
            // Runs on the captured context, and the id is resolved to a DeviceInformation
            // asynchronously; lookup failures are swallowed. This only announces the new system
            // default and leaves DefaultPlaybackDevice unchanged.
            _context?.Post(async d =>
            {
                try
                {
                    var device = await DeviceInformation.CreateFromIdAsync(args.Id);
                    DefaultDeviceChanged?.Invoke(this, device);
                }
                catch (Exception)
                {

                }
            }, this);
        }
        void UpdateDeviceList()
        {
            // Marks the cache stale, so the next PlaybackDevices read rebuilds it from the current
            // list.
            _deviceListProxy.Reset();
            DeviceListChanged?.Invoke(this, null);
            // Falls back to the first device when there is no selection or it has disappeared.
            // Example: with [A, B] and selected C just removed, A becomes selected. With an empty
            // list the selection becomes null.
            if (PlaybackDevices?.FirstOrDefault(device => device.Id == DefaultPlaybackDevice?.Id) == null
                 && PlaybackDevices != null)
            {
                DefaultPlaybackDevice = PlaybackDevices.Any() ? PlaybackDevices[0] : null;
            }
        }
        void SetupVolume()
        {
            // The previous control is disposed before a new one is built.
            _volumeControl?.Dispose();
            // Any failure while opening the endpoints is swallowed, so the DefaultPlaybackDevice
            // setter still raises SelectedDeviceChanged.
            try
            {
                // A Boom device plus a selection gives a BoomVolumeControl over both endpoints. A
                // selection alone gives a SystemVolumeControl. With no selection, no new control
                // is created.
                if (BoomAudioDevice != null && DefaultPlaybackDevice != null)
                {
                    _boomMMDevice = BoomAudioDevice.ToMMDevice();
                    _defaultMMdevice = DefaultPlaybackDevice.ToMMDevice();
                    _volumeControl = new BoomVolumeControl(_boomMMDevice, _defaultMMdevice);
                    // Change events from the control are raised again with this manager as sender.
                    _volumeControl.VolumeChanged += (_, v) => VolumeChanged?.Invoke(this, v);
                    _volumeControl.MuteChanged += (_, m) => MuteChanged?.Invoke(this, m);

                    //force one invocation
                    VolumeChanged?.Invoke(this, _volumeControl.Volume);
                    MuteChanged?.Invoke(this, _volumeControl.IsMuted);
                    // Only this branch also pushes the current balance of the selected device.
                    BalanceChanged(this, _balanceManager.GetBalance(DefaultPlaybackDevice));

                }
                else if (DefaultPlaybackDevice != null)
                {
                    _defaultMMdevice = DefaultPlaybackDevice.ToMMDevice();
                    _volumeControl = new SystemVolumeControl(_defaultMMdevice);
                    _volumeControl.VolumeChanged += (_, v) => VolumeChanged?.Invoke(this, v);
                    _volumeControl.MuteChanged += (_, m) => MuteChanged?.Invoke(this, m);

                    //force one invocation
                    VolumeChanged?.Invoke(this, _volumeControl.Volume);
                    MuteChanged?.Invoke(this, _volumeControl.IsMuted);
                }
            }
            catch (Exception) 
            {
            }
        }
    }
}

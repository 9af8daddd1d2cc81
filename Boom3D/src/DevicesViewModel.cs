/*
 * Keeps the lists of local and remote output devices in step with events from AudioDeviceManager
 * and RemoteAudioManager. It also remembers an output-type index for each playback device. The
 * constructor subscribes to those events and then builds the initial local list. The selected
 * playback device lives in AudioEffectController and the type index in Settings.Default, so
 * properties here forward to them and raise change notifications themselves. Remote connect and
 * disconnect go through RemoteAudioManager.ConnectDisconnectAsync, and the shown remote device
 * name is updated only when its connection-state event arrives.
 */
using AudioEngine;
using AudioEngine.Audio;
using Audio;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalnoZa.Logger;
using Foundation.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Media.Audio;

namespace Boom3D
{
    public partial class DevicesViewModel : ObservableObject
    {
        /// <summary>
        /// Records keyed by device Id, each holding that device's output type index stored as a
        /// string.
        /// </summary>
        private readonly IDataProvider<OutputDevicesModel, int> _ouputDevicesData;
        private readonly ILogger _fileLogger;
        private readonly AudioDeviceManager _deviceManager;
		private readonly RemoteAudioManager _remoteAudioManager;
        private readonly AudioEffectController audioEffectController;
        private string _selectedDeviceName;
        /// <summary>
        /// Set only around the awaited connect in RemoteDeviceSelection, so overlapping connect or
        /// disconnect requests are not started.
        /// </summary>
        private bool _isConnecting;

        [ObservableProperty]
        public ObservableCollection<DeviceInformation> outputDevices = new ObservableCollection<DeviceInformation>();

        [ObservableProperty]
        public ObservableCollection<DeviceInformation> remoteOutputDevices = new ObservableCollection<DeviceInformation>();

        /// <summary>
        /// Has no backing field: reads and writes go to Settings.Default, so the value is shared
        /// with any other code using that setting.
        /// </summary>
        public int OutputDeviceTypeIndex
        {
            get => Settings.Default.OutputDeviceTypeIndex;
            set
            {
                Settings.Default.OutputDeviceTypeIndex = value;
                OnPropertyChanged(nameof(OutputDeviceTypeIndex));
            }
        }

        [ObservableProperty]
        public string selectedRemoteDeviceName;

        public bool IsRemoteDeviceConnected { get; private set; }

        public bool IsHeadphoneRequired
        {
            get => audioEffectController.IsHeadphoneRequired;
        }

        public bool IsAirBoomSupported
        {
            get => _remoteAudioManager.IsSupported;
        }

        /// <summary>
        /// Forwards to AudioEffectController, so the selection is held there and not in this view
        /// model.
        /// </summary>
        public DeviceInformation SelectedPlaybackDevice
        {
            get => audioEffectController.SelectedPlaybackDevice;
            set
            {
                audioEffectController.SelectedPlaybackDevice = value;
                OnPropertyChanged(nameof(SelectedPlaybackDevice));
            }
        }

        /// <summary>
        /// Set by the manager's Error event and reset at the start of each remote connect or
        /// disconnect command.
        /// </summary>
        public bool IsRemoteConnectionError { get; private set; }

        public DevicesViewModel(IDataProvider<OutputDevicesModel, int> ouputDevices, ILogger logger, AudioDeviceManager deviceManager, RemoteAudioManager remoteAudioManager, AudioEffectController audioEffectController)
        {
            _ouputDevicesData = ouputDevices;
            _fileLogger = logger;
            _deviceManager = deviceManager;
            this._remoteAudioManager = remoteAudioManager;
            this.audioEffectController = audioEffectController;
            deviceManager.SelectedDeviceChanged += OnSelectedDeviceChanged;
            deviceManager.DeviceListChanged += this.OnDeviceListChanged;
            deviceManager.DefaultDeviceChanged += this.OnDefaultDeviceChanged;

            remoteAudioManager.DeviceListChanged += OnRemoteDeviceListChanged;
            remoteAudioManager.ConnectionState += RemoteAudioManager_ConnectionState;
            _remoteAudioManager.Error += OnRemoteAudioManagerError;

            // Called without canSwitchDevice, so building the initial list never auto-switches to
            // a newly seen device.
            RefreshDeviceList();
        }

        private void OnRemoteAudioManagerError(object sender, Exception e)
        {
            IsRemoteConnectionError = true;
        }

        [RelayCommand]
        private async Task RemoteDeviceSelection(DeviceInformation obj)
        {
            IsRemoteConnectionError = false;
            if (obj != null)
            {
                var device = obj as DeviceInformation;
                // Stored before connecting because the Opened state arrives through
                // RemoteAudioManager_ConnectionState, which shows this name.
                _selectedDeviceName = device.Name;
                // A selection made while a connect is still pending updates the stored name but
                // does not start a second connect.
                if (!_isConnecting)
                {
                    _isConnecting = true;
                    await _remoteAudioManager.ConnectDisconnectAsync(device);
                    _isConnecting = false;
                }
            }
        }

        [RelayCommand]
        private void RemoteDeviceDisconnect()
        {
            IsRemoteConnectionError = false;
            if (!_isConnecting)
            {
                // Null is passed for the disconnect case, and the task is not awaited, so this
                // method returns before the call finishes.
                _remoteAudioManager.ConnectDisconnectAsync(null);
            }
        }

        private void RemoteAudioManager_ConnectionState(object sender, AudioPlaybackConnectionState e)
        {
            if (e == AudioPlaybackConnectionState.Opened)
            {
                SelectedRemoteDeviceName = _selectedDeviceName;
            }
            else
            {
                SelectedRemoteDeviceName = string.Empty;
            }

            // Any state other than Opened counts as disconnected and clears the shown name.
            IsRemoteDeviceConnected = e == AudioPlaybackConnectionState.Opened;
            OnPropertyChanged(nameof(IsRemoteDeviceConnected));
        }

        private void OnRemoteDeviceListChanged(object sender, object e)
        {
            RemoteOutputDevices.Clear();
            // The remote list is cleared and fully rebuilt from PlaybackDevices on every change
            // event.
            foreach (var device in _remoteAudioManager?.PlaybackDevices)
            {
                RemoteOutputDevices.Add(device);
            }
        }

        private void OnDefaultDeviceChanged(object sender, DeviceInformation device)
        {
            _fileLogger.RecordEvent("DevicesViewModel.OnDefaultDeviceChanged()", device?.Name);
            if (device == null)
            {
                return;
            }

            // When the system default becomes any device other than BoomAudioDevice, SwitchToBoom
            // is called and that device becomes SelectedPlaybackDevice.
            if (_deviceManager.BoomAudioDevice?.Id != device.Id)
            {
                _deviceManager.SwitchToBoom();
                SelectedPlaybackDevice = device;
            }
        }

        private void OnDeviceListChanged(object sender, object e)
        {
            _fileLogger.RecordEvent("DevicesViewModel.OnDeviceListChanged()", null);
            // Passing true lets a device that has just been added be auto-selected when that
            // setting is on.
            RefreshDeviceList(true);
        }

        private void OnSelectedDeviceChanged(object sender, DeviceInformation e)
        {
            _fileLogger.RecordEvent("DevicesViewModel.OnSelectedDeviceChanged()", e?.Name);

            // These are notifications only: both values are read from AudioEffectController on
            // demand.
            OnPropertyChanged(nameof(IsHeadphoneRequired));
            OnPropertyChanged(nameof(SelectedPlaybackDevice));
        }

        private void RefreshDeviceList(bool canSwitchDevice = false)
        {
            // The old collection is kept so the new one can be compared with it for added devices.
            var previousDevices = OutputDevices;
            OutputDevices = GetDeviceList();
            // If the selected device is gone, the first device is chosen, or null when the list is
            // empty.
            if (!OutputDevices.Contains(SelectedPlaybackDevice))
            {
                SelectedPlaybackDevice = OutputDevices.FirstOrDefault();
            }

            // Example: with auto-switch on, a device-list event and the count going from 2 to 3,
            // the one device not in the old list becomes selected; removals and unchanged counts
            // never auto-switch.
            if (Settings.Default.IsOutputDeviceAutoSwitchOn && canSwitchDevice && previousDevices.Count < OutputDevices.Count)
            {
                var newDevice = OutputDevices.Except(previousDevices).FirstOrDefault();
                if (newDevice != null)
                {
                    SelectedPlaybackDevice = newDevice;
                }
            }
        }
        
        private ObservableCollection<DeviceInformation> GetDeviceList()
        {
            ObservableCollection<DeviceInformation> deviceInfo = new ObservableCollection<DeviceInformation>();
            // A null PlaybackDevices yields an empty collection, not null.
            if (_deviceManager.PlaybackDevices != null)
            {
                foreach (var device in _deviceManager.PlaybackDevices)
                {
                    deviceInfo.Add(device);
                }
            }
            return deviceInfo;
        }

        [RelayCommand]
        private void OutputDevicesSelection()
        {
            _fileLogger.RecordEvent("DevicesViewModel.OutputDevicesSelectionChanged()", null);
            if (SelectedPlaybackDevice != null)
            {
                // If a record exists for this device Id, its stored type is applied; if not, the
                // current type index is saved for the device.
                var ouputDeviceData = _ouputDevicesData.Get(SelectedPlaybackDevice?.Id);
                if (ouputDeviceData != null)
                {
                    // The stored type id is a string, e.g. "2" becomes index 2.
                    OutputDeviceTypeIndex = Convert.ToInt32(ouputDeviceData.OutputDeviceTypeId);
                }
                else
                {
                    _ouputDevicesData.Add(new OutputDevicesModel
                    {
                        Guid = SelectedPlaybackDevice?.Id,
                        OutputDeviceTypeId = OutputDeviceTypeIndex.ToString()
                    });
                }
            }
        }

        [RelayCommand]
        private void PlaybackDeviceSelection()
        {
            _fileLogger.RecordEvent("DevicesViewModel.PlaybackDeviceSelectionChanged()", null);
            // The index is cast directly to PlaybackDeviceType, so its values must line up with
            // that enum's members.
            audioEffectController.SetPlaybackDeviceType((PlaybackDeviceType)OutputDeviceTypeIndex);
            // A record mapping the selected device Id to the current type index is added each time
            // this command runs.
            _ouputDevicesData.Add(new OutputDevicesModel
            {
                Guid = SelectedPlaybackDevice?.Id,
                OutputDeviceTypeId = Settings.Default.OutputDeviceTypeIndex.ToString()
            });
        }
    }
}

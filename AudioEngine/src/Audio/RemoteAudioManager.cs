/*
 * Tracks remote audio playback devices and manages at most one AudioPlaybackConnection to one of
 * them at a time. The device list from RemoteAudioDeviceList is exposed through a Proxy built by
 * GetOutputDevices. Whenever the underlying collection changes, that Proxy is reset and
 * DeviceListChanged is raised. ConnectDisconnectAsync closes any current connection before it
 * opens another. It reports progress through ConnectionState and failures through Error. Dispose
 * releases both the connection and the device list.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Audio.AudioDeviceManager;
using AudioEngine.Audio;
using AudioEngine.Common;
using Windows.Devices.Enumeration;
using Windows.Media.Audio;
using Windows.Media.Casting;

namespace Audio;

public class RemoteAudioManager : IDisposable
{
    #region "Fields"

    private readonly RemoteAudioDeviceList _audioDevices;
    /// <summary>
    /// Remembers the device of the current connection, so a repeated request for that same device
    /// acts as a toggle that only disconnects.
    /// </summary>
    private DeviceInformation? _devInfo;
    private AudioPlaybackConnection? _connection;
    private readonly Proxy<IReadOnlyList<DeviceInformation>> _deviceListProxy;

    #endregion

    #region "Properties"

    public IReadOnlyList<DeviceInformation>? PlaybackDevices => _deviceListProxy?.Value;

    public bool IsSupported => _audioDevices.IsSupported;

    #endregion

    #region "Events"

    public event EventHandler<object?>? DeviceListChanged;

    public event EventHandler<Exception?>? Error;

    public event EventHandler<AudioPlaybackConnectionState>? ConnectionState;

    #endregion

    #region "Constructors"

    public RemoteAudioManager()
    {
        _audioDevices = new RemoteAudioDeviceList();
        _deviceListProxy = new Proxy<IReadOnlyList<DeviceInformation>>(GetOutputDevices);
        _audioDevices.CollectionChanged += (_, __) =>
        {
            _deviceListProxy?.Reset();
            DeviceListChanged?.Invoke(this, null);
        };
    }

    #endregion

    #region "Methods"

    /// <summary>
    /// Try to connect
    /// </summary>
    /// <param name="deviceInformation">Null to just disconnect</param>
    public async Task ConnectDisconnectAsync(DeviceInformation? deviceInformation)
    {
        try
        {
            if (_connection is not null)
            {
                _connection.Dispose();
                _connection = null;
                ConnectionState?.Invoke(this, AudioPlaybackConnectionState.Closed);

                // If the requested Id equals the Id of the device just closed, the call was a
                // toggle and stops after disconnecting. Two null Ids also compare equal, so a null
                // argument returns here too.
                if (deviceInformation?.Id == _devInfo?.Id)
                {
                    return;
                }
            }

            if (deviceInformation is not null)
            {
                _devInfo = deviceInformation;
                // When TryCreateFromId yields null, nothing is opened and no error is raised, but
                // _devInfo keeps the requested device.
                _connection = AudioPlaybackConnection.TryCreateFromId(_devInfo?.Id);

                if (_connection is not null)
                {
                    // The handler is attached before StartAsync, so state transitions during both
                    // start and open are forwarded.
                    _connection.StateChanged += Connection_StateChanged;
                    await _connection.StartAsync();
                    var status = await _connection.OpenAsync();

                    // On a failed open, the connection and the remembered device are cleared.
                    // Error is then raised with a null exception, which sets it apart from thrown
                    // failures, which carry the exception.
                    if (status.Status != AudioPlaybackConnectionOpenResultStatus.Success)
                    {
                        if (_connection is not null)
                        {
                            _connection.Dispose();
                            _devInfo = null;
                            _connection = null;
                        }

                        Error?.Invoke(this, null);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Error?.Invoke(this, ex);
        }
    }

    private void Connection_StateChanged(AudioPlaybackConnection sender, object args)
    {
        ConnectionState?.Invoke(this, sender.State);
    }

    private IReadOnlyList<DeviceInformation> GetOutputDevices()
    {
        return _audioDevices.ToList();
    }

    public void Dispose()
    {
        if (_connection is not null)
        {
            _connection.Dispose();
            _connection = null;
            _devInfo = null;
        }
        _audioDevices?.Dispose();

        GC.SuppressFinalize(this);
    }
    #endregion

}

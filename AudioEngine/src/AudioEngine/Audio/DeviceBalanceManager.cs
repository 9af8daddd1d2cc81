using System;
using Windows.Devices.Enumeration;

namespace AudioEngine.Audio;

/// <summary>
/// Left-right balance of a device's first two channels, from 0 (left only) through 1 (centred) to 2
/// (right only). The louder channel keeps its level and the other is lowered. A device with fewer
/// than two channels, or one that cannot be opened, reads as centred and ignores writes.
/// </summary>
public class DeviceBalanceManager : IDeviceBalanceManager
{
    public float GetBalance(DeviceInformation device)
    {
        using var mmDevice = device.ToMMDevice();
        var channels = mmDevice?.AudioEndpointVolume.Channels;
        if (channels is null || channels.Count < 2) return 1;

        float left = channels[0].VolumeLevelScalar;
        float right = channels[1].VolumeLevelScalar;
        float loudest = Math.Max(left, right);
        if (loudest <= 0) return 1;

        return left >= right ? right / loudest : 2 - left / loudest;
    }

    public void SetBalance(DeviceInformation device, float balance)
    {
        using var mmDevice = device.ToMMDevice();
        var channels = mmDevice?.AudioEndpointVolume.Channels;
        if (channels is null || channels.Count < 2) return;

        balance = Math.Clamp(balance, 0, 2);
        float loudest = Math.Max(channels[0].VolumeLevelScalar, channels[1].VolumeLevelScalar);
        channels[0].VolumeLevelScalar = loudest * Math.Min(1, 2 - balance);
        channels[1].VolumeLevelScalar = loudest * Math.Min(1, balance);
    }
}

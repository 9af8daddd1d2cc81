/*
 * Reads and sets the left/right balance of one given audio device.
 */
using System.Runtime.CompilerServices;
using Windows.Devices.Enumeration;

namespace AudioEngine.Audio;

public interface IDeviceBalanceManager
{
    float GetBalance(DeviceInformation device);
    void SetBalance(DeviceInformation device, float balance);
}

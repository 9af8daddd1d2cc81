/*
 * Clone fetches a new MMDevice with the same ID from a short-lived enumerator that is disposed
 * afterwards; IsBoom compares the friendly name with a fixed string, exactly and case-sensitively.
 */
using NAudio.CoreAudioApi;

namespace Boom3D.Audio
{
    static class WasapiExtensions
    {
        public static MMDevice Clone(this MMDevice device)
        {
            using (var enumerator = new MMDeviceEnumerator())
            {
                return enumerator.GetDevice(device.ID);
            }
        }

        internal static bool IsBoom(this MMDevice device)
        {
            return device.DeviceFriendlyName == "Boom Audio";
        }
    }
}

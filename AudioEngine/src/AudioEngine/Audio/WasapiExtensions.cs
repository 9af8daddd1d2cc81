/*
 * Extension helpers that link WinRT DeviceInformation with NAudio MMDevice endpoints. They look
 * devices up by ID through a short-lived MMDeviceEnumerator, extract the endpoint ID from a longer
 * WinRT device ID, and classify headphone-type devices from the form-factor property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using NAudio.CoreAudioApi;
using Windows.Devices.Enumeration;

namespace AudioEngine.Audio;

public static class WasapiExtensions
{
    public static MMDevice Clone(this MMDevice device)
    {
        using var enumerator = new MMDeviceEnumerator();
        return enumerator.GetDevice(device.ID);
    }

    public static MMDevice? ToMMDevice(this DeviceInformation device)
    {
        using var enumerator = new MMDeviceEnumerator();

        MMDevice? retDevice = null;

        // Any lookup failure is swallowed and yields null, including the empty ID that GetAudioId
        // returns when nothing matches.
        try
        {
            // Note the MMDevice.ID is usually prefix of DeviceInformation.Id i.e. {0.0.0.00000000}.{867a4782-16d4-4cad-a323-c81e079da63f}
            // So we need to extract it with regex and then get device from MMDeviceEnumerator
            retDevice = enumerator.GetDevice(device.Id.GetAudioId());
        }
        catch (Exception)
        {
        }

        return retDevice;
    }

    internal static bool IsBoom(this DeviceInformation device)
    {
        return device.Name.Contains("Boom Audio");
    }

    public enum EndpointFormFactor : uint
    {
        /// <summary>
        /// Declaration order fixes the values 0 through 11 that the raw form-factor property is
        /// cast onto, so reordering members changes the classification.
        /// </summary>
        RemoteNetworkDevice,
        Speakers,
        LineLevel,
        Headphones,
        Microphone,
        Headset,
        Handset,
        UnknownDigitalPassthrough,
        SPDIF,
        DigitalAudioDisplayDevice,
        UnknownFormFactor,
        EndpointFormFactor_enum_count
    }

    public static string GetAudioId(this string id)
    {
        // Matches a braced group, a dot and a second braced group, for example "{a}.{b}" inside
        // "x{a}.{b}y". Because the first .* is greedy, it stretches to the last fitting brace.
        var audioId = Regex.Match(id, @"{.*}\.{[a-zA-Z0-9-]*}");

        if (audioId.Success) { return audioId.Value; }

        return "";
    }

    public static bool IsHeadphone(this DeviceInformation device)
    {
        // Formfactor like {00000000-0000-0000-ffff-ffffffffffff},3 [Vt_Ui4]
        // Doc: https://learn.microsoft.com/en-us/windows/win32/coreaudio/pkey-audioendpoint-formfactor
        if (device?.Properties?.TryGetValue(PropertyKeys.PKEY_AudioEndpoint_FormFactor, out var ff) == true)
        {
            EndpointFormFactor formfactor = (EndpointFormFactor)(ff ?? EndpointFormFactor.UnknownFormFactor);

            return formfactor == EndpointFormFactor.Headphones || formfactor == EndpointFormFactor.Headset;
        }
        else return false;
    }
}

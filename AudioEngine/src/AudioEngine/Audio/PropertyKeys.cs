namespace AudioEngine.Audio;

/// <summary>
/// Device property names in the "{format id} property id" form that DeviceInformation takes.
/// </summary>
public static class PropertyKeys
{
    /// <summary>
    /// The endpoint form factor, a number read as WasapiExtensions.EndpointFormFactor.
    /// </summary>
    public const string PKEY_AudioEndpoint_FormFactor = "{1da5d803-d492-4edd-8c23-e0c0ffee7f0e} 0";
}

/*
 * Declares the COM types needed to change the system default audio endpoint. These are the ERole
 * values, the policy config interface and the class that is created and cast to it.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Devices.Enumeration;

namespace Audio;

#region COM Enums

public enum ERole
{
    eConsole,
    eMultimedia,
    eCommunications,
    /// <summary>
    /// Holds the count of the roles (3), not a role, so it is not a valid argument to
    /// SetDefaultEndpoint.
    /// </summary>
    ERole_enum_count
};

#endregion

#region COM Interfaces

[Guid("568b9108-44bf-40b4-9006-86afe5b5a620")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
interface IPolicyConfigVista
{
    /// <summary>
    /// These slots take no parameters here and only their position matters. COM calls by vtable
    /// order, so removing or reordering any of them moves SetDefaultEndpoint to the wrong slot.
    /// </summary>
    [PreserveSig] int GetMixFormat();
    [PreserveSig] int GetDeviceFormat();
    [PreserveSig] int SetDeviceFormat();
    [PreserveSig] int GetProcessingPeriod();
    [PreserveSig] int SetProcessingPeriod();
    [PreserveSig] int GetShareMode();
    [PreserveSig] int SetShareMode();
    [PreserveSig] int GetPropertyValue();
    [PreserveSig] int SetPropertyValue();
    /// <summary>
    /// Returns the raw HRESULT because of PreserveSig, so a failure comes back as a negative value
    /// rather than an exception.
    /// </summary>
    [PreserveSig] int SetDefaultEndpoint([MarshalAs(UnmanagedType.LPWStr)] string wszDeviceId, ERole eRole);
    [PreserveSig] int SetEndpointVisibility();
};

#endregion

#region COM Classes

/// <summary>
/// The Windows audio policy config object; CPolicyConfigVistaClient casts it to IPolicyConfigVista.
/// </summary>
[ComImport]
[Guid("294935CE-F637-4E7C-A41B-AB255460B862")]
class _CPolicyConfigVistaClient
{
}

#endregion

/*
 * Sets one audio endpoint as the default for every role through a COM policy-config object that is
 * held for the instance's lifetime and released once through the dispose pattern.
 */
using System;
using System.Runtime.InteropServices;

namespace Audio;

public class CPolicyConfigVistaClient : IDisposable
{
    private IPolicyConfigVista? _policyConfigVistaClient =
        new _CPolicyConfigVistaClient() as IPolicyConfigVista;

    public int SetDefaultDevice(string deviceID)
    {
        // Roles are set in the order console, multimedia, communications. The first negative
        // HRESULT is returned at once, and the later roles are left unchanged.
        int hr = _policyConfigVistaClient?.SetDefaultEndpoint(deviceID, ERole.eConsole) ?? 0;
        if (hr < 0) return hr;
        hr = _policyConfigVistaClient?.SetDefaultEndpoint(deviceID, ERole.eMultimedia) ?? 0;
        if (hr < 0) return hr;
        hr = _policyConfigVistaClient?.SetDefaultEndpoint(deviceID, ERole.eCommunications) ?? 0;
        if (hr < 0) return hr;

        return 0;
    }

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (_policyConfigVistaClient != null)
            {
                // The wrapper is released and the field nulled together, so later calls take the
                // null-conditional path and return 0 instead of touching a released object.
                Marshal.ReleaseComObject(_policyConfigVistaClient);
                _policyConfigVistaClient = null;
            }

            disposedValue = true;
        }
    }

    ~CPolicyConfigVistaClient()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: false);
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

using System.Runtime.InteropServices;

namespace Boom3D.Store
{
    /// <summary>
    /// Gives a store dialog its owner window (the Windows COM interface of that name).
    /// </summary>
    [ComImport]
    [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithWindow
    {
        void Initialize(IntPtr hwnd);
    }
}

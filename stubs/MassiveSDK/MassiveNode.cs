// Stand-in for Boom3D.MassiveSDK.MassiveNode, the wrapper of the native Massive SDK (an opt-in
// service that can't be had here). It is a plain stand-in: the SDK never installs, initialisation
// reports it unavailable, and the user is never opted in, so nothing it unlocks is unlocked.
using System;

namespace Boom3D.MassiveSDK
{
    public static class MassiveNode
    {
        public enum Status { Success, AlreadyOptedIn, Unavailable }

        public enum Options { None }

        public delegate void InitCallback(Status status, IntPtr context);

        public delegate void GenericCallback(IntPtr context);

        public static bool installMassive(bool silent) => false;

        public static void initWithAPIToken(string apiToken, Options options, InitCallback callback, IntPtr context)
        {
            callback?.Invoke(Status.Unavailable, context);
        }

        public static void setUserOptOutViaTaskbarCallback(GenericCallback callback, IntPtr context) { }

        public static void setUserOptInViaTaskbarCallback(GenericCallback callback, IntPtr context) { }

        public static void setServiceUnavailableCallback(GenericCallback callback, IntPtr context) { }

        public static void setServiceAvailableCallback(GenericCallback callback, IntPtr context) { }

        public static void isUserOptedIn(ref bool isOptedIn)
        {
            isOptedIn = false;
        }

        public static void optUserIn() { }

        public static void optUserOut() { }

        public static void cleanup() { }
    }
}

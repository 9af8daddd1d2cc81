using System;
using Foundation.Core;

namespace Boom3D
{
    /// <summary>
    /// Values that outlast a reset of the user, kept in the same store as Settings.Default and
    /// written by its Save.
    /// </summary>
    public static class PersistentSettings
    {
        public static DateTime InstallDate => Settings.Default.Persistent.InstallDate;

        public static class User
        {
            public static string DeviceId
            {
                get => Settings.Default.DeviceID;
                set => Settings.Default.DeviceID = value;
            }

            public static bool IsFirstLaunch
            {
                get => Settings.Default.Persistent.IsFirstLaunch;
                set => Settings.Default.Persistent.IsFirstLaunch = value;
            }
        }
    }
}

// Stand-in for CountlySDK.CountlyCommon.CountlyBase of the Countly analytics SDK, which is not
// served. It sends nothing: events and exceptions are written to the debug output while logging
// is enabled, and the user details stay in memory.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using CountlySDK.Entities;

namespace CountlySDK.CountlyCommon
{
    /// <summary>
    /// The SDK's shared state: user details, device id, logging flag and the record calls.
    /// </summary>
    public abstract class CountlyBase
    {
        private static string _deviceId;

        public static CountlyUserDetails UserDetails { get; } = new CountlyUserDetails();

        public static bool IsLoggingEnabled { get; set; }

        /// <summary>
        /// The id is made on first use and kept for the life of the process.
        /// </summary>
        public static Task<string> GetDeviceId()
        {
            _deviceId ??= System.Guid.NewGuid().ToString("N");
            return Task.FromResult(_deviceId);
        }

        public static Task RecordEvent(string key, int count, Segmentation segmentation)
        {
            Log($"event {key} x{count} {segmentation}");
            return Task.CompletedTask;
        }

        public static Task RecordException(string error, string stackTrace, Dictionary<string, string> customInfo, bool unhandled)
        {
            Log($"exception {error} unhandled={unhandled} {(customInfo == null ? "" : string.Join(", ", customInfo))}\n{stackTrace}");
            return Task.CompletedTask;
        }

        protected static void Log(string line)
        {
            if (IsLoggingEnabled)
            {
                Debug.WriteLine("[Countly] " + line);
            }
        }
    }
}

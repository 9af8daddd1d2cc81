// Stand-in for CountlySDK.Countly of the Countly analytics SDK, which is not served. Init keeps
// the configuration locally and the session calls are only logged; no server is contacted.
using System.Threading.Tasks;
using CountlySDK.CountlyCommon;

namespace CountlySDK
{
    public class Countly : CountlyBase
    {
        public enum DeviceIdMethod { developerSupplied }

        public static Countly Instance { get; } = new Countly();

        private CountlyConfig _config;

        public Task Init(CountlyConfig config)
        {
            _config = config;
            return Task.CompletedTask;
        }

        public Task SessionBegin()
        {
            Log($"session begin {_config?.appKey} {_config?.appVersion}");
            return Task.CompletedTask;
        }

        public Task SessionEnd()
        {
            Log("session end");
            return Task.CompletedTask;
        }
    }
}

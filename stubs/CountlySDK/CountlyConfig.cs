// Stand-in for CountlySDK.CountlyConfig of the Countly analytics SDK, which is not served: the
// settings passed to Countly.Init.
namespace CountlySDK
{
    public class CountlyConfig
    {
        public string appKey;
        public string serverUrl;
        public string appVersion;
        public Countly.DeviceIdMethod deviceIdMethod;
    }
}

namespace JalnoZa.Logger
{
    /// <summary>
    /// What analytics reports about the app: its key, version, vendor and device id.
    /// </summary>
    public class Config
    {
        public Config(string appKey, string appVersion, string vendor, string deviceId)
        {
            AppKey = appKey;
            AppVersion = appVersion;
            Vendor = vendor;
            DeviceId = deviceId;
        }

        public string AppKey { get; }
        public string AppVersion { get; }
        public string Vendor { get; }
        public string DeviceId { get; }
    }
}

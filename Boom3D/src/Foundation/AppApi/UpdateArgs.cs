namespace Foundation.AppApi
{
    /// <summary>
    /// The update request: the app and machine details UpdateChecker fills in.
    /// </summary>
    public class UpdateArgs
    {
        public string AppIdentifier { get; set; }
        public string AppName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string ApplicationId { get; set; }
        public string ApplicationVersion { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string DeviceModel { get; set; }
        public string IsExpired { get; set; }
        public bool IsRegistered { get; set; }
        public string LanguageCode { get; set; }
        public string WinSerial { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string RequestType { get; set; }
        public string StoreVendor { get; set; }
        public string Reseller { get; set; }
        public string TimeZone { get; set; }
        public string Lang { get; set; }
    }

    /// <summary>
    /// The update service's answer. DownloadURL and ReleaseNotes are set only when an update is
    /// available.
    /// </summary>
    public class UpdateResponse
    {
        public bool IsUpdateAvailable { get; set; }
        public bool IsNetUpdateRequired { get; set; }
        public string AppVersionAvailable { get; set; }
        public string DownloadURL { get; set; }
        public string ReleaseNotes { get; set; }
    }
}

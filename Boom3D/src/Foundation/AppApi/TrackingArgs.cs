namespace Foundation.AppApi
{
    /// <summary>
    /// A launch report, sent by TrackingService.Launch.
    /// </summary>
    public class TrackLaunchArgs
    {
        public string ApplicationType { get; set; }
        public string WinSerial { get; set; }
        public string DeviceName { get; set; }
        public string UserAccount { get; set; }
        public string CountlyId { get; set; }
        public string CountryName { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductId { get; set; }
        public string LaunchDateTime { get; set; }
        public string SystemModel { get; set; }
        public string SystemOs { get; set; }
        public string Country { get; set; }
        public string Environment { get; set; }
        public string Source { get; set; }
        public string StoreVendor { get; set; }
        public string Reseller { get; set; }
        public string Platform { get; set; }
    }

    public class TrackLaunchResponse
    {
        public string Status { get; set; }

        /// <summary>
        /// Launches recorded for this device so far.
        /// </summary>
        public int Launches { get; set; }
    }

    /// <summary>
    /// A first-install report, sent by TrackingService.FirstLaunch.
    /// </summary>
    public class TrackInstallArgs
    {
        public string DeviceId { get; set; }
        public string Country { get; set; }
        public string Product { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string Reseller { get; set; }
        public string CountlyId { get; set; }
    }

    public class TrackInstallResponse
    {
        public TrackInstallStatusCode StatusCode { get; set; }
    }

    /// <summary>
    /// Authenticated: the install was recorded. AlreadyInstalled: the device was reported before.
    /// </summary>
    public enum TrackInstallStatusCode
    {
        Authenticated,
        AlreadyInstalled
    }
}

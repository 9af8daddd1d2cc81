using System;

namespace Foundation.AppApi
{
    /// <summary>
    /// Values the app reads from remote config. The defaults hold until the service has answered.
    /// </summary>
    public class RemoteConfigProperties
    {
        /// <summary>
        /// The launch count at which the rate-and-review prompt is shown; 0 never shows it.
        /// </summary>
        public int RateAndReviewPromptCount { get; set; }
        public bool IsMassiveEnabled { get; set; }
        public string MassiveVersion { get; set; } = "";
        public string MassiveDownloadUrl { get; set; } = "";

        /// <summary>
        /// Microsoft Store purchases acquired before this time belong to the older store model.
        /// </summary>
        public DateTimeOffset MicrosoftStoreModelChangeDateTimeUtc { get; set; } = DateTimeOffset.MinValue;
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalnoZa.Logger
{
    /// <summary>
    /// IAnalytics over the shared Logger.Analytics instance, so both names record to the same
    /// session.
    /// </summary>
    public class Analytics : IAnalytics
    {
        private readonly global::Logger.IAnalyticsLogger _analytics = global::Logger.Analytics.Instance;

        /// <summary>
        /// Key and version are read by CreateAsync and the vendor by every event, so this is set
        /// first. The device id stays the one the SDK reports.
        /// </summary>
        public Config Config
        {
            set
            {
                global::Logger.Analytics.AppKey = value.AppKey;
                _analytics.AppVersion = value.AppVersion;
                _analytics.Vendor = value.Vendor;
            }
        }

        public Task CreateAsync(string name)
        {
            return _analytics.CreateLogger();
        }

        public Task DisposeAsync()
        {
            return _analytics.DisposeLogger();
        }

        public void RecordEvent(string eventName)
        {
            _analytics.RecordEvent(eventName);
        }

        public void RecordEvent(string eventName, Dictionary<string, object> properties)
        {
            _analytics.RecordEvent(eventName, properties);
        }

        /// <summary>
        /// The message goes with the exception as a custom value.
        /// </summary>
        public void RecordError(string message, Exception exception)
        {
            _analytics.RecordException(exception, new Dictionary<string, string> { { "Message", message } });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalnoZa.Logger
{
    /// <summary>
    /// Usage analytics as the program calls it: set Config, then CreateAsync before recording.
    /// </summary>
    public interface IAnalytics
    {
        Config Config { set; }
        Task CreateAsync(string name);
        Task DisposeAsync();
        void RecordEvent(string eventName);
        void RecordEvent(string eventName, Dictionary<string, object> properties);
        void RecordError(string message, Exception exception);
    }
}

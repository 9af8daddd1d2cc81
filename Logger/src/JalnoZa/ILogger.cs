using System;
using System.Threading.Tasks;

namespace JalnoZa.Logger
{
    /// <summary>
    /// The program's log file: open it with CreateAsync, write events and errors, and close it
    /// with DisposeAsync.
    /// </summary>
    public interface ILogger
    {
        Task CreateAsync(string filePath);
        Task DisposeAsync();
        void RecordEvent(string message);
        void RecordEvent(string message, object data);
        void RecordError(string message, Exception exception);
        void RecordError(string message, Exception exception, object data);
    }
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JalnoZa.Logger
{
    /// <summary>
    /// Writes one time-stamped line per event to a text file, appending to what is already there.
    /// Each line is flushed at once, so the file is complete up to a crash.
    /// </summary>
    public class FileLogger : ILogger
    {
        private readonly object _sync = new object();
        private StreamWriter _writer;

        /// <summary>
        /// Opens the file before returning, so callers that don't await it can write at once. The
        /// folder is created when missing.
        /// </summary>
        public Task CreateAsync(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            var stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = new StreamWriter(stream) { AutoFlush = true };
            }
            return Task.CompletedTask;
        }

        public Task DisposeAsync()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
            }
            return Task.CompletedTask;
        }

        public void RecordEvent(string message)
        {
            Write(message);
        }

        /// <summary>
        /// The data follows the message on the same line; the items of a list are joined.
        /// </summary>
        public void RecordEvent(string message, object data)
        {
            Write($"{message} {Format(data)}");
        }

        public void RecordError(string message, Exception exception)
        {
            RecordError(message, exception, null);
        }

        /// <summary>
        /// Writes the message and data, then the exception with its stack trace on the lines below.
        /// </summary>
        public void RecordError(string message, Exception exception, object data)
        {
            Write($"ERROR {message} {Format(data)}{Environment.NewLine}{exception}");
        }

        private static string Format(object data)
        {
            return data is IEnumerable items && !(data is string)
                ? string.Join(" ", items.Cast<object>())
                : Convert.ToString(data);
        }

        /// <summary>
        /// Lines recorded before CreateAsync or after DisposeAsync are dropped.
        /// </summary>
        private void Write(string line)
        {
            lock (_sync)
            {
                _writer?.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {line}");
            }
        }
    }
}

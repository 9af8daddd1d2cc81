/*
 * These tests drive FileLogger only through ILogger and read the written file back. They check
 * that events become lines ending in the message and its arguments separated by spaces. Events
 * after DisposeAsync are expected to be dropped, and a second logger on the same path appends to
 * the file. Each test gets its own temp folder, which Dispose removes.
 */
using System;
using System.IO;
using JalnoZa.Logger;
using Xunit;

namespace Boom3D.Tests
{
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own GUID folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LoggerTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// As App does: CreateAsync is not awaited, events follow at once; a second run appends.
        /// </summary>
        [Fact]
        public void FileLogger_WritesAppendsAndCloses()
        {
            // The BoomLogs subfolder does not exist yet and is left for CreateAsync to create.
            var path = Path.Combine(_folder, "BoomLogs", "logs.txt");

            ILogger first = new FileLogger();
            // The task is discarded, and events follow at once; the test expects them in the file
            // anyway.
            _ = first.CreateAsync(path);
            first.RecordEvent("==========================", null);
            first.RecordEvent("OnStartup()", new[] { "-tray", "-x" });
            first.DisposeAsync();
            // This event must not reach the file: the count of three lines proves it was dropped.
            first.RecordEvent("after close");

            ILogger second = new FileLogger();
            _ = second.CreateAsync(path);
            second.RecordEvent("App()", "1.2.3");
            second.DisposeAsync();

            var lines = File.ReadAllLines(path);
            // Two lines come from the first logger and one from the second, which shows the second
            // run appended instead of overwriting.
            Assert.Equal(3, lines.Length);
            // With null arguments the message is followed by a trailing space. An array is joined
            // with spaces, and a single string is appended as is. EndsWith skips whatever precedes
            // the message on each line.
            Assert.EndsWith(" ========================== ", lines[0]);
            Assert.EndsWith(" OnStartup() -tray -x", lines[1]);
            Assert.EndsWith(" App() 1.2.3", lines[2]);
        }

        [Fact]
        public void FileLogger_RecordErrorWritesTheException()
        {
            var path = Path.Combine(_folder, "logs.txt");
            ILogger logger = new FileLogger();
            _ = logger.CreateAsync(path);
            try
            {
                // The exception is thrown rather than only constructed so it has a stack trace
                // naming this method, which the last assertion looks for.
                throw new InvalidOperationException("engine gone");
            }
            catch (Exception e)
            {
                logger.RecordError("Activate", e);
            }
            logger.DisposeAsync();

            var text = File.ReadAllText(path);
            // The ERROR marker and the source name are framed by spaces in the written text.
            Assert.Contains(" ERROR Activate ", text);
            Assert.Contains("System.InvalidOperationException: engine gone", text);
            Assert.Contains(nameof(FileLogger_RecordErrorWritesTheException), text);
        }
    }
}

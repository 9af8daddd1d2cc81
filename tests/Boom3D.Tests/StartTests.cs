/*
 * These tests parse arguments into CmdOptions with the same Parser.Default call the app uses. They
 * check that --tray sets Tray, that it is false when absent, and that bare file paths are accepted
 * with or without the flag.
 */
using JalnoZa.Common;
using CommandLine;
using Xunit;

namespace Boom3D.Tests
{
    public class StartTests
    {
        // The same call App.OnStartup makes.
        private static CmdOptions Parse(params string[] args)
        {
            // Parse returns null when parsing fails, because WithParsed runs its callback only on
            // success.
            CmdOptions options = null;
            Parser.Default.ParseArguments<CmdOptions>(args).WithParsed(m => options = m);
            return options;
        }

        [Fact]
        public void TrayFlagStartsInTray()
        {
            Assert.True(Parse("--tray").Tray);
            Assert.False(Parse().Tray);
        }

        [Fact]
        public void FileArgumentsParse()
        {
            var options = Parse(@"C:\Music\a.mp3", @"C:\Music\b.flac");
            // Not null means bare file paths parse without error.
            Assert.NotNull(options);
            Assert.False(options.Tray);
            Assert.True(Parse("--tray", @"C:\Music\a.mp3").Tray);
        }
    }
}

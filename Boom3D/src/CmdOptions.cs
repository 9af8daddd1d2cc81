using CommandLine;

namespace JalnoZa.Common
{
    /// <summary>
    /// Command-line options, parsed by App.OnStartup.
    /// </summary>
    public class CmdOptions
    {
        /// <summary>
        /// Starts hidden in the notification area (the startup shortcut passes it).
        /// </summary>
        [Option("tray")]
        public bool Tray { get; set; }
    }
}

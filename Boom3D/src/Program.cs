/*
 * WPF entry point on an STA thread; it restarts instead of starting when the settings file is
 * unreadable, and otherwise hands the command-line args to SingleInstanceManager.
 */
using System;
using Boom3D.Utils;
using Microsoft.Win32;

namespace Boom3D
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (!BoomHelper.IsSettingsFileReadable())
            {
                BoomHelper.Restart();
                return;
            }

            var manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }
}

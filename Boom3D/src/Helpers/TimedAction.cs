using System;
using System.Windows.Threading;

namespace Boom3D.Helpers
{
    public static class TimedAction
    {
       /// <summary>
       /// Runs the action once, after delay milliseconds, on the dispatcher of the calling thread.
       /// </summary>
       public static void ExecuteWithDelay(Action action, int delay = 5000)
        {
            // Tag carries the action, so one shared static handler serves every timer.
            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(delay), Tag = action };
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        // Handles the timer Tick event and invoke passed actions and stop the timer.
        private static void Timer_Tick(object? sender, EventArgs e)
        {
           // base on the timer own fire event
            var ownerTimer = (DispatcherTimer) sender!;
            // stop the timer first, so an action that shows a modal dialog or throws runs only once
            ownerTimer.Stop();
            // Invoke the passed action above in ExecuteWithDelay which will be untouch after firing
            ((Action)ownerTimer.Tag)();
        }


    }
}

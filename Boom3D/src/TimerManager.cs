using System;
using System.Windows.Threading;

namespace Boom3D
{
    public class TimerManager
    {
        private readonly DispatcherTimer _timer;
        public event Action TimerElapsed;

        public TimerManager()
        {
            TimeSpan timeInterval = TimeSpan.FromHours(8);
            // Background priority runs ticks after input and rendering work. The timer belongs to
            // the dispatcher of the thread that creates it.
            _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = timeInterval };
            _timer.Tick += TimeElapsed;
        }

        private void TimeElapsed(object sender, EventArgs e)
        {
            TimerElapsed?.Invoke();
        }

        internal void Start()
        {
            // Stopping first restarts the full eight-hour countdown, so each call to Start
            // postpones the next tick.
            _timer?.Stop();
            _timer?.Start();
        }
    }
}

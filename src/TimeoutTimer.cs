using System;
using System.Threading;

namespace BTool
{
    /// <summary>
    /// Calls TimerTimedOutCallback, on a pool thread, when the time set by Init runs out after a
    /// Start; never after a Stop.
    /// </summary>
    public class TimeoutTimer : IDisposable
    {
        private const string moduleName = "TimeoutTimer";

        public delegate void TimerTimedOutDelegate();
        public TimerTimedOutDelegate TimerTimedOutCallback;

        public enum RunCtrl
        {
            Stop,
            Start
        }

        private readonly object timerLock = new object();
        private Timer timer;
        private double timeoutMs;
        private bool repeat;
        // Counts the starts, so a call back of an earlier start is known and dropped.
        private int startCount = 0;

        /// <summary>
        /// Sets the time in ms; repeat calls back every time it runs out until a Stop.
        /// </summary>
        public void Init(double timeoutMs, bool repeat)
        {
            this.timeoutMs = timeoutMs;
            this.repeat = repeat;
        }

        /// <summary>
        /// Start (re)starts the count from the full time; Stop cancels it.
        /// </summary>
        public void Control(RunCtrl runCtrl)
        {
            lock (timerLock)
            {
                startCount++;
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                if (runCtrl == RunCtrl.Start)
                {
                    int thisStart = startCount;
                    long dueMs = (long)timeoutMs;
                    timer = new Timer(state => TimedOut(thisStart), null, dueMs, repeat ? dueMs : Timeout.Infinite);
                }
            }
        }

        private void TimedOut(int thisStart)
        {
            TimerTimedOutDelegate callback;
            lock (timerLock)
            {
                if (thisStart != startCount)
                {
                    return;
                }
                if (!repeat)
                {
                    startCount++;
                }
                callback = TimerTimedOutCallback;
            }
            callback?.Invoke();
        }

        public void Dispose()
        {
            Control(RunCtrl.Stop);
        }
    }
}

// Stand-in for the client core's timer (Codice.Client.Common.Threading): calls the tick on a thread-pool timer.
using System.Threading;

namespace Codice.Client.Common.Threading
{
    public class PlasticTimer : IPlasticTimer
    {
        public PlasticTimer(int intervalMilliseconds, ThreadWaiter.TimerTick tick)
        {
            mInterval = intervalMilliseconds;
            mTick = tick;
        }

        public void Start()
        {
            lock (mLock)
            {
                if (mTimer == null)
                    mTimer = new Timer(_ => mTick(), null, mInterval, mInterval);
            }
        }

        public void Stop()
        {
            lock (mLock)
            {
                if (mTimer == null)
                    return;

                mTimer.Dispose();
                mTimer = null;
            }
        }

        readonly object mLock = new object();
        readonly int mInterval;
        readonly ThreadWaiter.TimerTick mTick;
        Timer mTimer;
    }
}

// Stand-in for ThreadWaiter of the client core (Codice.Client.Common.Threading): runs the work on the calling
// thread, keeps its exception for the after-action, then runs the after-action (no UI thread to return to here);
// a progress update runs once, when the work is done.
using System;

namespace Codice.Client.Common.Threading
{
    public class ThreadWaiter : IThreadWaiter
    {
        public delegate void TimerTick();

        public Exception Exception { get { return mException; } }

        public static IThreadWaiter GetWaiter()
        {
            return new ThreadWaiter();
        }

        public static IThreadWaiter GetWaiter(int interval)
        {
            return new ThreadWaiter();
        }

        public static IPlasticTimer GetTimer(int interval, TimerTick tick)
        {
            return new PlasticTimer(interval, tick);
        }

        public static IThreadWaiter GetModalWaiter()
        {
            return new ThreadWaiter();
        }

        public static IThreadWaiter GetModalWaiter(int delayMilliseconds)
        {
            return new ThreadWaiter();
        }

        public void Execute(
            PlasticThreadOperationDelegate threadOperationDelegate,
            PlasticThreadOperationDelegate afterOperationDelegate)
        {
            mException = null;

            try
            {
                threadOperationDelegate();
            }
            catch (Exception ex)
            {
                mException = ex;
            }

            afterOperationDelegate();
        }

        public void Execute(
            PlasticThreadOperationDelegate threadOperationDelegate,
            PlasticThreadOperationDelegate afterOperationDelegate,
            PlasticThreadOperationDelegate progressUpdateDelegate)
        {
            Execute(
                delegate
                {
                    threadOperationDelegate();
                    progressUpdateDelegate();
                },
                afterOperationDelegate);
        }

        Exception mException;
    }
}

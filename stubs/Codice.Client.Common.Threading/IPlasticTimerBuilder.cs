// Stand-in for IPlasticTimerBuilder of the client core (Codice.Client.Common.Threading): builds timers.
namespace Codice.Client.Common.Threading
{
    public interface IPlasticTimerBuilder
    {
        IPlasticTimer Get(bool bModalMode, int timerIntervalMilliseconds, ThreadWaiter.TimerTick timerTickDelegate);
    }
}

// Stand-in for IPlasticTimerBuilder of the client core (Codice.Client.Common.Threading): builds the window's timers.
namespace Codice.Client.Common.Threading
{
    public interface IPlasticTimerBuilder
    {
        IPlasticTimer Get(bool bModalMode, int timerInterval, ThreadWaiter.TimerTick timerTickDelegate);
    }
}

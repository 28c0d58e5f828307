// Stand-in for IPlasticTimerBuilder of the client core (Codice.Client.Common): builds the window's timers.
using Codice.Client.Common.Threading;

namespace Codice.Client.Common
{
    public interface IPlasticTimerBuilder
    {
        IPlasticTimer Get(bool bModalMode, int timerInterval, ThreadWaiter.TimerTick timerTickDelegate);
    }
}

// Stand-in for BuildProgressSpeedAndRemainingTime of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands
{
    public class BuildProgressSpeedAndRemainingTime
    {
        public class ProgressData
        {
            public DateTime StartTime;

            public ProgressData()
            {
            }

            public ProgressData(DateTime startTime)
            {
                StartTime = startTime;
            }
        }
    }
}

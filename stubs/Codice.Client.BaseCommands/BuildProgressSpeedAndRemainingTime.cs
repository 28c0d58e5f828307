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

            public void StartTimerIfNotStarted(DateTime now)
            {
                if (StartTime == DateTime.MinValue)
                    StartTime = now;
            }
        }

        // The mean speed since the start, and the time left at that speed.
        public static string ForTransfer(
            ProgressData progressData, DateTime now, long totalSize, long transferredSize,
            double smoothingFactor, string remainingMessage)
        {
            double seconds = (now - progressData.StartTime).TotalSeconds;
            if (seconds <= 0 || transferredSize <= 0)
                return string.Empty;

            double bytesPerSecond = transferredSize / seconds;
            TimeSpan remaining = TimeSpan.FromSeconds((totalSize - transferredSize) / bytesPerSecond);

            return string.Format(remainingMessage, (long)bytesPerSecond, remaining.ToString(@"hh\:mm\:ss"));
        }
    }
}

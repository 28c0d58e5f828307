// Stand-in for TimeConverter of the client core (Codice.Client.Common): milliseconds as text.
using System;

namespace Codice.Client.Common
{
    public static class TimeConverter
    {
        public static string ConvertToTimeString(long milliseconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);

            if (time.TotalHours >= 1)
                return string.Format("{0}h {1}m", (int)time.TotalHours, time.Minutes);

            if (time.TotalMinutes >= 1)
                return string.Format("{0}m {1}s", time.Minutes, time.Seconds);

            return string.Format("{0}s", time.Seconds);
        }
    }
}

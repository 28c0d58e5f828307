// Stand-in for Time of the client core (Codice.Client.Common): how long ago a date was, as the views show it.
using System;

namespace Codice.Client.Common
{
    public static class Time
    {
        public static string GetTimeAgoString(DateTime localTime)
        {
            TimeSpan ago = DateTime.Now - localTime;

            if (ago.TotalMinutes < 1)
                return "just now";
            if (ago.TotalHours < 1)
                return string.Format("{0} minutes ago", (int)ago.TotalMinutes);
            if (ago.TotalDays < 1)
                return string.Format("{0} hours ago", (int)ago.TotalHours);
            return string.Format("{0} days ago", (int)ago.TotalDays);
        }
    }
}

// Stand-in for DateConstants of the client core (Codice.CM.Common): the relative dates queries accept
// ("today", "yesterday", "this week", "this month", "this year", "N days|weeks|months|years ago").
using System;
using System.Text.RegularExpressions;

namespace Codice.CM.Common
{
    public static class DateConstants
    {
        public static bool IsDateConstant(string text)
        {
            return TryTranslate(text.Trim(), DateTime.Today, out DateTime unused);
        }

        public static DateTime TranlateDateConstant(string text)
        {
            DateTime result;
            if (!TryTranslate(text.Trim(), DateTime.Today, out result))
                throw new ArgumentException(string.Format("'{0}' is not a date constant.", text));
            return result;
        }

        static bool TryTranslate(string text, DateTime today, out DateTime result)
        {
            switch (text.ToLowerInvariant())
            {
                case "today": result = today; return true;
                case "yesterday": result = today.AddDays(-1); return true;
                case "this week": result = today.AddDays(-(int)today.DayOfWeek); return true;
                case "this month": result = new DateTime(today.Year, today.Month, 1); return true;
                case "this year": result = new DateTime(today.Year, 1, 1); return true;
            }

            Match match = mAgoRegex.Match(text);
            if (!match.Success)
            {
                result = DateTime.MinValue;
                return false;
            }

            int count = int.Parse(match.Groups[1].Value);
            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "day": result = today.AddDays(-count); break;
                case "week": result = today.AddDays(-7 * count); break;
                case "month": result = today.AddMonths(-count); break;
                default: result = today.AddYears(-count); break;
            }
            return true;
        }

        static readonly Regex mAgoRegex = new Regex(
            @"^(\d+)\s+(day|week|month|year)s?\s+ago$", RegexOptions.IgnoreCase);
    }
}

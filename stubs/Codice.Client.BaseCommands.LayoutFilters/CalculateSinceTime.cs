// Stand-in for CalculateSinceTime of the client core (Codice.Client.BaseCommands.LayoutFilters): day bounds of the date filters.
using System;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public static class CalculateSinceTime
    {
        public static DateTime AdjustToStartDate(DateTime date)
        {
            return date.Date;
        }

        public static DateTime AdjustToEndDate(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }
    }
}

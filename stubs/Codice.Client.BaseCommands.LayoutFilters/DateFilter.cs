// Stand-in for DateFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System;
using System.Globalization;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class DateFilter
    {
        public SinceTimeType SinceTimeType;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool EndDateEnabled;
        public string FilterName;

        public DateFilter()
        {
        }

        public DateFilter(
            SinceTimeType sinceTimeType,
            DateTime startDate,
            bool endDateEnabled,
            DateTime endDate,
            string filterName)
        {
            SinceTimeType = sinceTimeType;
            StartDate = startDate;
            EndDateEnabled = endDateEnabled;
            EndDate = endDate;
            FilterName = filterName;
        }

        public static string Serialize(DateFilter filter)
        {
            if (filter == null)
                return null;

            return FilterSerialization.Join(
                filter.SinceTimeType.ToString(),
                filter.StartDate.Ticks.ToString(CultureInfo.InvariantCulture),
                filter.EndDateEnabled.ToString(),
                filter.EndDate.Ticks.ToString(CultureInfo.InvariantCulture),
                filter.FilterName);
        }

        public static DateFilter Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            string[] parts = FilterSerialization.Split(text);
            return new DateFilter(
                (SinceTimeType)Enum.Parse(typeof(SinceTimeType), parts[0]),
                new DateTime(long.Parse(parts[1], CultureInfo.InvariantCulture)),
                bool.Parse(parts[2]),
                new DateTime(long.Parse(parts[3], CultureInfo.InvariantCulture)),
                parts[4].Length == 0 ? null : parts[4]);
        }

        public static bool AreEqual(DateFilter x, DateFilter y)
        {
            return Serialize(x) == Serialize(y);
        }
    }
}

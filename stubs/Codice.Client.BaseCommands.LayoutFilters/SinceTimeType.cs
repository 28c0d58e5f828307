// Stand-in for SinceTimeType of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
namespace Codice.Client.BaseCommands.LayoutFilters
{
    public enum SinceTimeType
    {
        OneWeekAgo,
        HalfMonthAgo,
        OneMonthAgo,
        ThreeMonthsAgo,
        OneYearAgo,
        PickDate,
        UntilToday
    }
}

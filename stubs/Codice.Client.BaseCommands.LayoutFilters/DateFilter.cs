// Stand-in for DateFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class DateFilter
    {
        public SinceTimeType SinceTimeType;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool EndDateEnabled;
    }
}

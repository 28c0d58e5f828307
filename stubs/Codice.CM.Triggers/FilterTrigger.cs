// Stand-in for FilterTrigger of the client core (Codice.CM.Triggers), which is not part of this project.
using System;

namespace Codice.CM.Triggers
{
    public static class FilterTrigger
    {
        public static bool FilterMatchesRepositoryName(string filter, string name)
        {
            // Always throws here, unlike the real FilterTrigger.
            throw new NotSupportedException("FilterMatchesRepositoryName is not stood in");
        }
    }
}

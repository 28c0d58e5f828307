// Stand-in for UserFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class UserFilter
    {
        public HashSet<SEID> IndexedSeids = new HashSet<SEID>();
    }
}

// Stand-in for MergeConflictArray of the client core (Codice.CM.Common.Merge): a list of merge conflicts.
using System.Collections.Generic;

namespace Codice.CM.Common.Merge
{
    public class MergeConflictArray : List<MergeConflict>
    {
        public bool Contains(object item)
        {
            return Contains(item as MergeConflict);
        }
    }
}

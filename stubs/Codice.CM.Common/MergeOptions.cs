// Stand-in for MergeOptions of the client core (Codice.CM.Common): flags of a merge source.
using System;

namespace Codice.CM.Common
{
    [Flags]
    public enum MergeOptions
    {
        None = 0,
        AutoWeb = 1,
        Updateworkspace = 2,
        ShowShelveProgress = 4,
        BranchForCherrypicking = 8
    }
}

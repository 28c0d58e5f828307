// Stand-in for CalculateLocalChangesInvolvedInMerge of the client core (Codice.Client.BaseCommands.Merge): the local
// changes of a workspace on the items a merge writes.
using System.Collections.Generic;

using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class CalculateLocalChangesInvolvedInMerge
    {
        public static List<ChangeInfo> Calculate(List<ChangeInfo> appliedChanges, MergeResult mergeResult)
        {
            return appliedChanges.FindAll(change => change.RevInfo != null && mergeResult.ResultConflicts.FileConflicts.Exists(
                conflict => conflict.DstDiff.ItemId == change.RevInfo.ItemId));
        }
    }
}

// Stand-in for AssertNoPendingDirectoryConflicts of the client core (Codice.Client.BaseCommands.Merge): a merge is
// not applied while directory conflicts are unsolved.
using System;

using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class AssertNoPendingDirectoryConflicts
    {
        public static void Check(MergeResult mergeResult)
        {
            int count = PendingDirectoryConflictCount.Get(mergeResult);

            if (count > 0)
                throw new InvalidOperationException(string.Format(
                    "The merge has {0} directory conflicts to solve first.", count));
        }
    }
}

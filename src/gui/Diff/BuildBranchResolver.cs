/*
 * Gives diff code a newly constructed BranchResolver on each call.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Common;

namespace PlasticGui.Diff
{
    public static class BuildBranchResolver
    {
        public static BranchResolver ForDiffs(List<ClientDiff> diffs)
        {
            return new BranchResolver();
        }
    }
}

// Stand-in for BranchCache of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class BranchCache
    {
        public static void InvalidateBranchEntry(RepositoryInfo repInfo, BranchInfo branchInfo)
        {
            throw new NotSupportedException("InvalidateBranchEntry is not stood in");
        }
    }
}

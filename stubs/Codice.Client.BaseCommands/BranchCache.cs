// Stand-in for BranchCache of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands
{
    public static class BranchCache
    {
        public static BranchInfo GetBranch(RepositoryInfo repInfo, long branchId)
        {
            return Codice.CM.Server.RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id).GetBranch(branchId);
        }

        public static void InvalidateBranchEntry(RepositoryInfo repInfo, BranchInfo branchInfo)
        {
            throw new NotSupportedException("InvalidateBranchEntry is not stood in");
        }
    }
}

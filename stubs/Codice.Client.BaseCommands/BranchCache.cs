// Stand-in for BranchCache of the client core (Codice.Client.BaseCommands), which is not part of this project.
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

        // The branches are read from the store each time: there is no cached entry to drop.
        public static void InvalidateBranchEntry(RepositoryInfo repInfo, BranchInfo branchInfo)
        {
        }
    }
}

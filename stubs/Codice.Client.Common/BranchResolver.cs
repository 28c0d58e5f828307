// Stand-in for BranchResolver of the client core (Codice.Client.Common): resolves branch names from the in-process server.
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class BranchResolver : IBranchResolverWithPersmissionProtection, IBranchResolver
    {
        public BranchInfo GetBranchInfo(RepositorySpec repSpec, long branchId)
        {
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).GetBranch(branchId);
        }

        public BranchInfo GetBranchInfoWithPermissionProtection(RepositorySpec repSpec, long branchId)
        {
            return GetBranchInfo(repSpec, branchId);
        }

        public string GetBranchName(RepositorySpec repSpec, long branchId)
        {
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).GetBranch(branchId).Name;
        }
    }
}

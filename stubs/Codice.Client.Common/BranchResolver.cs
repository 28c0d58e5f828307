// Stand-in for BranchResolver of the client core (Codice.Client.Common): resolves branch names from the in-process server.
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class BranchResolver : IBranchResolverWithPersmissionProtection
    {
        public string GetBranchName(RepositorySpec repSpec, long branchId)
        {
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).GetBranch(branchId).Name;
        }
    }
}

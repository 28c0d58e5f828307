// Stand-in for IBranchResolver of the client core (Codice.Client.Common): resolves branches by id.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public interface IBranchResolver
    {
        BranchInfo GetBranchInfo(RepositorySpec repSpec, long branchId);
    }
}

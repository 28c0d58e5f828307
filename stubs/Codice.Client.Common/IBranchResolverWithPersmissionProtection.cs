// Stand-in for IBranchResolverWithPersmissionProtection of the client core (Codice.Client.Common): resolves branch names by id.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public interface IBranchResolverWithPersmissionProtection
    {
        string GetBranchName(RepositorySpec repSpec, long branchId);
    }
}

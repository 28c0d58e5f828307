// Stand-in for ChangesetBranchResolver of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class ChangesetBranchResolver
    {
        public static BranchInfo GetChangesetBranchInfo(RepositoryInfo repInfo, long changesetId)
        {
            Codice.CM.Server.RepositoryData repository =
                Codice.CM.Server.RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Id);
            return repository.GetBranch(repository.GetChangeset(changesetId).BranchId);
        }
    }
}

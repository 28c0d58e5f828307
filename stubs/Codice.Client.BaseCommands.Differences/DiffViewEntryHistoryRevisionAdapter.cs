// Stand-in for DiffViewEntryHistoryRevisionAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryHistoryRevisionAdapter
    {
        public DiffViewEntry Adapt(HistoryRevision leftRevision, HistoryRevision rightRevision, RepositorySpec repSpec, string cmPath, long itemId)
        {
            Codice.CM.Server.RepositoryData repository =
                Codice.CM.Server.RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            DiffViewEntry result = new DiffViewEntry();
            result.Path = cmPath;
            result.RepSpec = repSpec;
            result.Type = leftRevision == null ? EnumCodeReviewEntryType.Added : EnumCodeReviewEntryType.Changed;
            result.Left = DiffViewEntryClientDiffAdapter.NewData(
                leftRevision == null ? null : repository.GetRevision(leftRevision.Id), repSpec);
            result.Right = DiffViewEntryClientDiffAdapter.NewData(repository.GetRevision(rightRevision.Id), repSpec);
            return result;
        }

        public DiffViewEntryHistoryRevisionAdapter(BranchResolver branchResolver)
        {
        }
    }
}

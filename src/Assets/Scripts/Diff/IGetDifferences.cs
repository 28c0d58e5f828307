/*
 * Declares fetching client diffs for a branch, one changeset or a pair of changesets, checking
 * whether a repository object's diffs are calculated, and clearing.
 */
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public interface IGetDifferences
    {
        List<ClientDiff> ForBranch(RepositorySpec repSpec, BranchInfo brInfo);
        List<ClientDiff> ForChangeset(RepositorySpec repSpec, ChangesetInfo csetInfo);
        List<ClientDiff> ForChangesets(
            RepositorySpec repSpec,
            ChangesetInfo srcCsetInfo,
            ChangesetInfo dstCsetInfo);
        bool AreCalculated(RepObjectInfo repObject);
        void Clear();
    }
}

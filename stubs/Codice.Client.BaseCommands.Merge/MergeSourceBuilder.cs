// Stand-in for MergeSourceBuilder of the client core (Codice.Client.BaseCommands.Merge): the source changeset of a
// merge and, for cherry-picks, subtractive and interval merges, the changeset its changes are taken against.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Merge
{
    /// <summary>
    /// A shelve source gets its negated number. For cherry-picks the base is the ancestor spec for
    /// an interval, the parent of the branch's lowest changeset for a branch, else the source's
    /// parent; a subtractive merge makes it the source. Picking 12 (parent 10): ancestor 10, source
    /// 12; subtractively, ancestor 12, source 10.
    /// </summary>
    public static class MergeSourceBuilder
    {
        public static MergeSource BuildMergeSource(
            RepositoryInfo repInfo,
            ChangesetSpec ancestorSpec,
            RepObjectSpec mergeSpec,
            BranchSpec destinationSpec,
            MergeParameters parameters)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Name);

            MergeSource result = new MergeSource();
            result.repInfo = repInfo;
            result.srcCsetId = GetChangesetId(repository, mergeSpec);
            result.ancestorCsetId = -1;
            result.mergeType = MergeType.Merge;

            if (destinationSpec != null)
                result.dstCsetId = repository.GetBranch(destinationSpec.name).Changeset;

            if (parameters.Strategy == MergeStrategy.Manual && ancestorSpec != null)
                result.ancestorCsetId = ancestorSpec.csNumber;

            if (!parameters.CherryPicking)
                return result;

            long from = parameters.Interval && ancestorSpec != null ? ancestorSpec.csNumber :
                mergeSpec is BranchSpec ? GetBranchBase(repository, result.srcCsetId) :
                GetParent(repository, result.srcCsetId);

            if (parameters.Subtractive)
            {
                result.ancestorCsetId = result.srcCsetId;
                result.srcCsetId = from;
                result.mergeType = parameters.Interval ?
                    MergeType.IntervalCherryPickSubtractiveMerge : MergeType.SubtractiveMerge;
                return result;
            }

            result.ancestorCsetId = from;
            result.mergeType = parameters.Interval ? MergeType.IntervalCherryPick : MergeType.CherryPick;
            return result;
        }

        static long GetChangesetId(RepositoryData repository, RepObjectSpec spec)
        {
            if (spec is ChangesetSpec)
                return ((ChangesetSpec)spec).csNumber;

            if (spec is BranchSpec)
                return repository.GetBranch(((BranchSpec)spec).name).Changeset;

            if (spec is MarkerSpec)
                return repository.GetLabel(((MarkerSpec)spec).name).Changeset;

            if (spec is ShelveSpec)
                return -((ShelveSpec)spec).shNumber;

            throw new ArgumentException("The merge source is not a branch, changeset, label or shelve.");
        }

        static long GetParent(RepositoryData repository, long changesetId)
        {
            if (changesetId < 0)
                return repository.GetShelve(changesetId).BaseChangeset;

            return repository.GetChangeset(changesetId).ParentId;
        }

        static long GetBranchBase(RepositoryData repository, long headId)
        {
            long branchId = repository.GetChangeset(headId).BranchId;
            List<ChangesetInfo> changesets = repository.GetBranchChangesets(branchId);
            changesets.Sort((x, y) => x.ChangesetId.CompareTo(y.ChangesetId));
            return changesets.Count == 0 ? headId : changesets[0].ParentId;
        }
    }
}

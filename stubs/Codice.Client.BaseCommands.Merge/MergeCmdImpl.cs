// Stand-in for MergeCmdImpl of the client core (Codice.Client.BaseCommands.Merge): the merge command over the merge
// finder and applier. A cherry-pick of a branch or shelve takes its changes against the source's parent (a shelve's
// base changeset); a shelve applied to the workspace leaves no pending merge link.
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands.Filters;
using Codice.CM.Interfaces;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer.DataStore.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    /// <summary>
    /// GetMergeResult keeps the workspace in a field that ProcessMerges reads, so it must run first
    /// on the same instance. ProcessMerges snapshots the pending merge links before applying and,
    /// for a negative (shelve) source id, clears them and re-adds that snapshot.
    /// </summary>
    public class MergeCmdImpl
    {
        public MergeCmdImpl(ICmdNotifier notifier)
        {
        }

        public MergeResult GetMergeResult(
            WorkspaceInfo wkInfo,
            MergeSource mergeSource,
            MountPoint mount,
            TreeChangedNode changesTree,
            StoreMergeProgress storeMergeProgress,
            ICloakedRulesLoader cloakedRulesLoader,
            MergeConflictArray solvedConflicts,
            IOperationsHandler opHandler,
            IWorkspaceTreeHandler treeHandler)
        {
            mWkInfo = wkInfo;

            if ((mergeSource.mergeOptions & MergeOptions.BranchForCherrypicking) != 0)
            {
                RepositoryData repository = RepositoryServer.Get().GetRepository(
                    mergeSource.repInfo.Server, mergeSource.repInfo.Name);

                mergeSource.mergeType = MergeType.CherryPick;
                mergeSource.ancestorCsetId = mergeSource.srcCsetId < 0 ?
                    repository.GetShelve(mergeSource.srcCsetId).BaseChangeset :
                    repository.GetChangeset(mergeSource.srcCsetId).ParentId;
            }

            return FindMerge.FindWithSolvedConflicts(
                wkInfo, mergeSource, mount, changesTree, storeMergeProgress,
                solvedConflicts, false, opHandler, treeHandler, cloakedRulesLoader);
        }

        public bool ProcessMerges(
            ApplyMerge applyMerge,
            MergeSource mergeSource,
            MergeResult mergeResult,
            MountPointWithPath mount,
            MergeConflictArray solvedConflicts,
            MergeResolutionOptions options,
            MergeFileCheckoutMode checkoutMode,
            List<string> checkedPaths,
            List<ItemError> errors)
        {
            List<PendingMergeLink> links = PendingMergeLinks.Get(mWkInfo);

            bool bResult = applyMerge.ProcessMerges(
                mergeSource, mergeResult, mergeResult, mount, new MergeSolvedFileConflicts(),
                null, solvedConflicts, options, checkoutMode, errors);

            if (mergeSource.srcCsetId >= 0)
                return bResult;

            PendingMergeLinks.Clear(mWkInfo);
            foreach (PendingMergeLink link in links)
                PendingMergeLinks.Add(mWkInfo, link);

            return bResult;
        }

        WorkspaceInfo mWkInfo;
    }
}

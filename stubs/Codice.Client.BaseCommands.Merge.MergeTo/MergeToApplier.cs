// Stand-in for MergeToApplier of the client core (Codice.Client.BaseCommands.Merge.MergeTo): a merge-to checks in, on
// the destination branch, its head's tree with the source's changes and the merged contents of the file conflicts.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Interfaces;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Merge.MergeTo
{
    public static class MergeToApplier
    {
        public static ClientMergeToResult ApplyMergeTo(
            MergeSource mergeSource,
            MergeResult mergeResult,
            MergeConflictArray solvedConflicts,
            string comment,
            MergeSolvedFileConflicts solvedFiles,
            IOperationsHandler opHandler)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(
                mergeSource.repInfo.Server, mergeSource.repInfo.Name);
            Dictionary<string, RevisionInfo> tree = repository.GetTree(mergeSource.dstCsetId).GetRevisionsByPath();
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            MergeTreeResult changes = mergeResult.ResultConflicts;

            List<Difference> sourceChanges = new List<Difference>(changes.AddsToApply);
            sourceChanges.AddRange(changes.DeletesToApply);
            sourceChanges.AddRange(changes.MovesToApply);
            sourceChanges.AddRange(changes.FilesModifiedOnSource.ConvertAll(change => change.SrcDiff));

            foreach (Difference change in sourceChanges)
            {
                if (change.Base != null)
                    RemoveItem(tree, change.ItemId);

                if (change.RevInfo != null)
                    tree[change.Path] = change.RevInfo;
            }

            foreach (MergeConflict conflict in changes.FileConflicts)
                contents[conflict.DstDiff.Path] = solvedFiles.GetMergedContent(conflict.DstDiff.ItemId);

            BranchInfo destination = repository.GetBranch(repository.GetChangeset(mergeSource.dstCsetId).BranchId);

            ClientMergeToResult result = new ClientMergeToResult();
            result.Changeset = repository.Checkin(destination, comment,
                RepositoryServer.Get().GetUserName(RepositoryServer.Get().GetCurrentUser()), tree, contents);
            return result;
        }

        static void RemoveItem(Dictionary<string, RevisionInfo> tree, long itemId)
        {
            foreach (KeyValuePair<string, RevisionInfo> item in new List<KeyValuePair<string, RevisionInfo>>(tree))
            {
                if (item.Value.ItemId == itemId)
                    tree.Remove(item.Key);
            }
        }
    }
}

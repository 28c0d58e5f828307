/*
 * Turns client diff results into a DiffViewDifferencesSet for code review and classifies each item
 * as changed, added, deleted, moved or merged, with records for the branches its changes came
 * from. For each diff, merges whose source branch the resolver cannot return under permission
 * checks are removed first. Diffs that still have related merges, when merge tracking is not
 * skipped, go through the merge-aware path; all others are added plainly by status. When every
 * diff has been added, CalculateReplaceMoved runs once over the whole set.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.CM.Common.Merge;
using Codice.Client.Common;

namespace PlasticGui.Diff
{
    public static class RevisionInfoCodeReviewAdapter
    {
        public static DiffViewDifferencesSet CalculateCodeReviewEntries(
            WorkspaceInfo wkInfo,
            List<ClientDiff> diffs,
            BranchResolver brResolver,
            bool skipMergeTracking)
        {
            DiffViewDifferencesSet result = new DiffViewDifferencesSet(
                wkInfo, brResolver);

            foreach (ClientDiff diffNode in diffs)
            {
                // Filtering changes the ItemMerge.Merges list in place, so the later checks and
                // every merge-aware method see only merges from branches the resolver returns.
                if (diffNode.HasRelatedMerges())
                    FilterRevisionMerges(diffNode.Mount.RepSpec,
                        diffNode.ItemMerge.Merges, brResolver);

                // Related merges are checked again after filtering. Setting skipMergeTracking
                // sends every diff through the plain path and ignores its merges.
                if (diffNode.HasRelatedMerges() && !skipMergeTracking)
                    AddMergedDiff(diffNode, result, brResolver);
                else
                    AddDiff(diffNode, result);
            }

            // Runs after all entries are added because it works over the complete set and not over
            // a single diff.
            result.CalculateReplaceMoved();

            return result;
        }

        static void AddDiff(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet)
        {
            // The entry is always created, but statuses outside the switch are never added to the
            // set.
            DiffViewEntry entry = diffSet.CreateCodeReviewEntryFromDiff(
                diffNode.Mount, diffNode.Diff);

            switch (diffNode.Diff.Status)
            {
                case Difference.DiffNodeStatus.Changed:
                    diffSet.AddChanged(entry);
                    break;
                case Difference.DiffNodeStatus.Added:
                    diffSet.AddAdded(entry);
                    break;
                case Difference.DiffNodeStatus.Removed:
                    diffSet.AddDeleted(entry);
                    break;
                case Difference.DiffNodeStatus.RelocatedFrom:
                    diffSet.AddMoved(entry);
                    break;
            }
        }

        static void AddMergedDiff(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            // Relocated-from diffs add nothing on this path, so such an item with tracked merges
            // does not appear as moved.
            switch (diffNode.Diff.Status)
            {
                case Difference.DiffNodeStatus.Added:
                    AddAddedWithMerges(diffNode, diffSet, brResolver);
                    break;
                case Difference.DiffNodeStatus.Changed:
                    AddChangedWithMerges(diffNode, diffSet, brResolver);
                    break;
                case Difference.DiffNodeStatus.Removed:
                    AddDeletedWithMerges(diffNode, diffSet, brResolver);
                    break;
                case Difference.DiffNodeStatus.RelocatedFrom:
                    // Nothing to do, since RelocatedFrom it's not allowed as first
                    // diff for the EntryGroup when the first change has a destination
                    // branches.
                    break;
            }
        }

        static void AddDeletedWithMerges(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            // The deleted entry is not added as a deletion. It reaches the set only through the
            // merge records attached to it.
            DiffViewEntry entry = diffSet.CreateCodeReviewEntryFromDiff(
                diffNode.Mount, diffNode.Diff);

            AddRevisionMerges(
                diffNode.ItemMerge.Merges, entry, diffSet, brResolver);
        }

        static void AddAddedWithMerges(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            // An added item that was not copied is added plainly, and its merges are ignored.
            if (!diffNode.ItemMerge.IsCopied)
            {
                DiffViewEntry entry = diffSet.CreateCodeReviewEntryFromDiff(
                    diffNode.Mount, diffNode.Diff);

                diffSet.AddAdded(entry);
                return;
            }

            // A copied item that was not modified on the branch gets only merge records and no
            // plain added entry.
            if (!diffNode.ItemMerge.IsModifiedOnBranch)
            {
                DiffViewEntry entry = diffSet.CreateCodeReviewEntryFromDiff(
                    diffNode.Mount, diffNode.Diff);

                AddRevisionMerges(
                    diffNode.ItemMerge.Merges, entry, diffSet, brResolver);

                return;
            }

            // A copied item that was also modified gets split into a copy and a later change.
            SplitAndAddAsCopiedPlusChangedDifferences(
                diffNode, diffSet, brResolver);
        }

        static void AddChangedWithMerges(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            DiffViewEntry entry = diffSet.CreateCodeReviewEntryFromDiff(
                diffNode.Mount, diffNode.Diff);

            // A merged item has its right side marked as a merge and is added as merged before its
            // merge records. An item only modified on the branch is marked and added as changed.
            // An item that is neither gets just the merge records.
            if (diffNode.ItemMerge.IsMerged)
            {
                entry.Right.SetAsMergeType();
                diffSet.AddMerged(entry);

                AddRevisionMerges(
                    diffNode.ItemMerge.Merges, entry, diffSet, brResolver);

                return;
            }

            if (diffNode.ItemMerge.IsModifiedOnBranch)
            {
                entry.Right.SetAsMergeType();
                diffSet.AddChanged(entry);
            }

            AddRevisionMerges(
                diffNode.ItemMerge.Merges, entry, diffSet, brResolver);
        }

        static void SplitAndAddAsCopiedPlusChangedDifferences(
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            // Built with an Added status on the copied revision, so the copy itself shows as an
            // addition at the current path. This entry is never added directly; it appears only as
            // the target of Added merge records.
            DiffViewEntry copiedEntry = CreateCopiedEntry(
                diffNode.ItemMerge.CopiedRevision,
                diffNode,
                diffSet);

            // Describes the difference between the copied revision and the current revision of the
            // item.
            DiffViewEntry changedEntry = CreateChangeFromCopiedEntry(
                diffNode.ItemMerge.CopiedRevision,
                diffNode,
                diffSet);

            // The right side is marked as a merge when the item was replaced or merged.
            if (diffNode.ItemMerge.IsReplaced || diffNode.ItemMerge.IsMerged)
                changedEntry.Right.SetAsMergeType();

            diffSet.AddChanged(changedEntry);

            foreach (RevisionMerge revMerge in diffNode.ItemMerge.Merges)
            {
                // Merges of type Added attach to the copied entry; every other type attaches to
                // the changed entry.
                if (revMerge.Type == MergeChangeType.Added)
                {
                    // Create a "Copied" diff for this merge
                    AddRevisionMerge(revMerge, copiedEntry, diffSet, brResolver);
                    continue;
                }

                AddRevisionMerge(revMerge, changedEntry, diffSet, brResolver);
            }
        }


        static void AddRevisionMerges(
            List<RevisionMerge> revisionMerges,
            DiffViewEntry entry,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            foreach (RevisionMerge revisionMerge in revisionMerges)
            {
                AddRevisionMerge(revisionMerge, entry, diffSet, brResolver);
            }
        }

        static void AddRevisionMerge(
            RevisionMerge revisionMerge,
            DiffViewEntry entry,
            DiffViewDifferencesSet diffSet,
            BranchResolver brResolver)
        {
            // The branch name comes from the source branch of the merge link. When the name is
            // empty, the merge is dropped without any record.
            string branchName = brResolver.GetBranchInfo(
                entry.RepSpec, revisionMerge.Link.SourceObject.BranchId).Name;

            if (string.IsNullOrEmpty(branchName))
                return;

            switch (revisionMerge.Type)
            {
                case MergeChangeType.Added:
                    diffSet.AddMergeAdded(
                        revisionMerge.Link, entry, branchName);
                    return;

                case MergeChangeType.Modified:
                    diffSet.AddMergeChanged(
                        revisionMerge.Link, entry, branchName);
                    return;

                case MergeChangeType.Merged:
                    diffSet.AddMerged(
                        revisionMerge.Link, entry, branchName);
                    return;

                case MergeChangeType.Moved:
                    diffSet.AddMergeMoved(
                        revisionMerge.Link, entry, branchName);
                    return;

                case MergeChangeType.Deleted:
                    diffSet.AddMergeDeleted(
                        revisionMerge.Link, entry, branchName);
                    return;

                // Copied merges are recorded the same way as Added merges. Types outside this
                // switch add nothing.
                case MergeChangeType.Copied:
                    diffSet.AddMergeAdded(
                        revisionMerge.Link, entry, branchName);
                    return;
            }
        }

        static DiffViewEntry CreateCopiedEntry(
            RevisionInfo copiedRev,
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet)
        {
            // Reuses the current diff's protection, path and parent id, so only the revision and
            // the Added status differ from the original diff.
            DiffChanged copiedDiff = new DiffChanged(
                copiedRev,
                diffNode.Diff.ItemFSProtection,
                diffNode.Diff.Path,
                diffNode.Diff.ParentItemId,
                Difference.DiffNodeStatus.Added);

            return diffSet.CreateCodeReviewEntryFromDiff(
                diffNode.Mount, copiedDiff);
        }

        static DiffViewEntry CreateChangeFromCopiedEntry(
            RevisionInfo copiedRev,
            ClientDiff diffNode,
            DiffViewDifferencesSet diffSet)
        {
            // Both revisions carry the current item protection, so this entry shows no permission
            // difference.
            DiffChanged changedDiff = new DiffChanged(
                diffNode.Diff.RevInfo,
                diffNode.Diff.ItemFSProtection,
                diffNode.Diff.Path,
                diffNode.Diff.ParentItemId,
                Difference.DiffNodeStatus.Changed,
                copiedRev,
                diffNode.Diff.ItemFSProtection);

            return diffSet.CreateCodeReviewEntryFromDiff(
                diffNode.Mount, changedDiff);
        }

        static void FilterRevisionMerges(
            RepositorySpec repSpec,
            List<RevisionMerge> revMerges,
            BranchResolver resolver)
        {
            // A null or empty list is left as it is.
            if (revMerges == null || revMerges.Count == 0)
                return;

            // Walks backwards so RemoveAt does not shift entries not yet visited. With three
            // merges whose branches at indexes 2 and 1 are not returned, index 2 is removed, then
            // index 1, and index 0 stays.
            for (int i = revMerges.Count - 1; i >= 0; i--)
            {
                BranchInfo brInfo = resolver.GetBranchInfoWithPermissionProtection(repSpec, revMerges[i].Link.SourceObject.BranchId);

                if (brInfo != null)
                    continue;

                revMerges.RemoveAt(i);
            }
        }
    }
}

/*
 * Builds a reduced Branch Explorer tree from an existing one. ApplyFilters narrows the branch list
 * by branch filter, then by user, then by the integrated and related-branch options, each step
 * working on the previous step's output. It then keeps the changesets on surviving branches, the
 * labels on surviving changesets, and the links whose both ends survive. A new BrExTree is
 * assembled from these, with changesets sorted by date again. When no filter is active, the input
 * tree is returned as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerData;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;

namespace PlasticGui.WorkspaceWindow.BranchExplorer.Filters
{
    public static class FilterBrExTree
    {
        public static BrExTree ApplyFilters(
            this BrExTree brExTree,
            UserFilter userFilter,
            BranchFilter branchFilter,
            bool excludeIntegratedBranches,
            bool includeRelatedBranches)
        {
            // includeRelatedBranches alone does not start filtering: with no user or branch filter
            // and exclusion off, the original tree is returned even if related branches were
            // requested.
            if (userFilter == null &&
                branchFilter == null &&
                !excludeIntegratedBranches)
                return brExTree;

            List<BrExBranch> brExBranches = FilterByBranch(brExTree.GetBranches(), branchFilter);

            brExBranches = FilterByUser(brExBranches, brExTree.GetLabels(), userFilter);

            brExBranches = FilterByOther(brExTree, brExBranches,
                excludeIntegratedBranches, includeRelatedBranches);

            // Indexed by Guid so that each changeset's branch check is a key lookup.
            // SortedList.Add throws if two branches share a Guid.
            SortedList<Guid, BrExBranch> indexedBranches = new SortedList<Guid, BrExBranch>();
            foreach (BrExBranch branch in brExBranches)
                indexedBranches.Add(branch.Guid, branch);

            Dictionary<Guid, BrExChangeset> indexedChangesets = FilterChangesets(
                brExTree.GetChangesetsSortedByDate(), indexedBranches);

            List<BrExLabel> labels = FilterLabels(brExTree.GetLabels(), indexedChangesets);

            List<BrExLink> links = FilterLinks(brExTree.GetLinks(), indexedChangesets);

            // The dictionary does not keep the input date order, so the list is built from its
            // values and sorted again.
            List<BrExChangeset> changesets = new List<BrExChangeset>(indexedChangesets.Values);

            changesets.Sort(new BrExChangesetDateComparer());

            return new BrExTree(
                brExTree.GetMainRepInfo(),
                indexedBranches, indexedChangesets, changesets, labels, links);
        }

        /// <summary>
        /// Keeps the branches that pass IsBranchVisible for the filter's owner set. A null filter
        /// returns the input list itself, not a copy.
        /// </summary>
        static List<BrExBranch> FilterByUser(
            List<BrExBranch> branches, List<BrExLabel> labels, UserFilter userFilter)
        {
            if (userFilter == null)
                return branches;

            var result = new List<BrExBranch>();
            foreach (BrExBranch branch in branches)
            {
                if (!IsBranchVisible(branch, labels, userFilter.IndexedSeids))
                    continue;

                result.Add(branch);
            }

            return result;
        }

        static List<BrExBranch> FilterByOther(
            BrExTree brExTree,
            List<BrExBranch> filteredBranches,
            bool excludeIntegratedBranches,
            bool includeRelatedBranches)
        {
            if (!excludeIntegratedBranches && !includeRelatedBranches)
                return filteredBranches;

            // Built from every branch in the tree, not just the filtered ones, so that the
            // related-branch builder can reach branches that earlier filters removed.
            var indexedBranches = new SortedList<Guid, BrExBranch>();
            foreach (BrExBranch branch in brExTree.GetBranches())
                indexedBranches.Add(branch.Guid, branch);

            // Excluding integrated branches adds ExcludeChildrenAndDescendants, and including
            // related branches adds ChildrenOnly and Descendants; with both options on, all three
            // bits are set.
            RelatedBranchFlags relatedBranchFlags = RelatedBranchFlags.None;
            relatedBranchFlags |= excludeIntegratedBranches ?
                RelatedBranchFlags.ExcludeChildrenAndDescendants : RelatedBranchFlags.None;
            relatedBranchFlags |= includeRelatedBranches ?
                RelatedBranchFlags.ChildrenOnly | RelatedBranchFlags.Descendants : RelatedBranchFlags.None;

            // The filtered Guids seed a single layout filter. The builder resolves it against the
            // full branch and link lists and returns the set of Guids to keep.
            BrExTreeBuilder.BrExFilter.GuidSet.Readonly branchIdsToLoad =
                BrExTreeBuilder.CustomBranchListBuilder.BuildCustomBranchHashset(
                    new List<BrExLayoutFilter>
                    {
                        new BrExLayoutFilter(
                            filteredBranches.Select(b => b.Guid).ToList(),
                            relatedBranchFlags)
                    }.AsReadOnly(),
                    brExTree.GetBranches().AsReadOnly(),
                    Indexed<BrExBranch>.FromSortedList(indexedBranches),
                    brExTree.GetLinks().AsReadOnly());

            var customFilteredBranches = new List<BrExBranch>();
            // Walking the whole tree means that a branch dropped by the earlier filters comes back
            // if the builder's set contains it. The result keeps the tree's branch order.
            foreach (BrExBranch branch in brExTree.GetBranches())
            {
                if (!branchIdsToLoad.Contains(branch.Guid))
                    continue;

                customFilteredBranches.Add(branch);
            }

            return customFilteredBranches;
        }

        static List<BrExBranch> FilterByBranch(List<BrExBranch> branches, BranchFilter branchFilter)
        {
            if (branchFilter == null)
                return branches;

            var result = new List<BrExBranch>();
            foreach (BrExBranch branch in branches)
            {
                if (!branchFilter.IndexedBranchIds.Contains(branch.Guid))
                    continue;

                result.Add(branch);
            }

            return result;
        }

        static Dictionary<Guid, BrExChangeset> FilterChangesets(
            List<BrExChangeset> changesets,
            SortedList<Guid, BrExBranch> indexedBranches)
        {
            var result = new Dictionary<Guid, BrExChangeset>();

            foreach (BrExChangeset changeset in changesets)
                if (IsChangesetVisible(changeset, indexedBranches))
                    result.Add(changeset.Guid, changeset);

            return result;
        }

        /// <summary>
        /// Visible when any owner in the set owns the branch, one of its changesets, or a label on
        /// one of its changesets. The checks run in that order and stop at the first match.
        /// </summary>
        static bool IsBranchVisible(
           BrExBranch branch, 
           List<BrExLabel> labels,
           HashSet<Codice.CM.Common.SEID> indexedSeids)
        {
            if (indexedSeids.Contains(branch.Owner))
                return true;

            // A null changeset list returns false before the labels are checked, so labels alone
            // cannot make such a branch visible.
            if (branch.Changesets == null)
                return false;

            foreach (BrExChangeset changeset in branch.Changesets)
            {
                if (indexedSeids.Contains(changeset.Owner))
                    return true;
            }

            // Every label of the tree is scanned for each branch, so the cost grows with branches
            // times labels.
            foreach (BrExLabel label in labels)
            {
                if (label.Changeset.BranchId == branch.Guid &&
                    indexedSeids.Contains(label.Owner))
                    return true;
            }

            return false;
        }

        static bool IsChangesetVisible(
            BrExChangeset changeset,
            SortedList<Guid, BrExBranch> indexedBranches)
        {
            // A changeset survives exactly when its branch survived the branch filtering.
            return indexedBranches.ContainsKey(changeset.BranchId);
        }

        static List<BrExLabel> FilterLabels(
            List<BrExLabel> labels,
            Dictionary<Guid, BrExChangeset> indexedChangesets)
        {
            var result = new List<BrExLabel>();

            foreach (BrExLabel label in labels)
            {
                if (!indexedChangesets.ContainsKey(label.Changeset.Guid))
                    continue;

                result.Add(label);
            }

            return result;
        }

        /// <summary>
        /// A link is kept only when both its source and its destination changeset survived.
        /// </summary>
        static List<BrExLink> FilterLinks(
            List<BrExLink> links,
            Dictionary<Guid, BrExChangeset> indexedChangesets)
        {
            var result = new List<BrExLink>();

            foreach (BrExLink link in links)
            {
                if (!indexedChangesets.ContainsKey(link.SourceChangeset.Guid))
                    continue;

                if (!indexedChangesets.ContainsKey(link.DestinationChangeset.Guid))
                    continue;

                result.Add(link);
            }

            return result;
        }
    }
}

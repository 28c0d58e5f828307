/*
 * Builds the layout filter for the Branch Explorer's custom branch filter. Each result holds one
 * included BrExLayoutFilter over the chosen branch GUIDs. The filter type only decides which
 * related branches are pulled in along with them.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class CustomBranchExplorer
    {
        // we will use this for the Selected Branches and Related ones option
        public const RelatedBranchFlags RELATED_BRANCHES_FLAGS =
               RelatedBranchFlags.BranchesRelatedToChildren
             | RelatedBranchFlags.BranchesRelatedToParents
             | RelatedBranchFlags.BranchesRelatedThroughMerge;

        /// <summary>
        /// SelectedAndRelated adds the related branches, PendingMergesSelected uses
        /// ReverseMergeLinks, and any other type, including Selected, keeps just the listed
        /// branches.
        /// </summary>
        public static FilterCollection BuildCustomSelectedBranchesFilter(
            CustomFilterData customFilterData)
        {
            if (customFilterData.CustomFilterType == CustomFilterType.SelectedAndRelated)
                return GetSelectedAndRelatedBranchesFilter(customFilterData.Branches);

            if (customFilterData.CustomFilterType == CustomFilterType.PendingMergesSelected)
                return GetSelectedBranchesPendingMergesFilter(customFilterData.Branches);

            return GetSelectedBranchesFilter(customFilterData.Branches);
        }

        /// <summary>
        /// RelatedBranchFlags.None limits the layout to exactly the given branches.
        /// </summary>
        static FilterCollection GetSelectedBranchesFilter(List<Guid> branches)
        {
            FilterCollection filters = new FilterCollection();
            filters.IncludedFilters.Add(
                new BrExLayoutFilter(branches, RelatedBranchFlags.None));
            return filters;
        }

        static FilterCollection GetSelectedAndRelatedBranchesFilter(List<Guid> branches)
        {
            FilterCollection filters = new FilterCollection();
            filters.IncludedFilters.Add(
                new BrExLayoutFilter(branches, RELATED_BRANCHES_FLAGS));
            return filters;
        }

        static FilterCollection GetSelectedBranchesPendingMergesFilter(List<Guid> branches)
        {
            FilterCollection filters = new FilterCollection();
            filters.IncludedFilters.Add(
                new BrExLayoutFilter(branches, RelatedBranchFlags.ReverseMergeLinks));
            return filters;
        }
    }
}

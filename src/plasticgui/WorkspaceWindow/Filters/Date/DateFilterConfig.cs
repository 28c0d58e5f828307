/*
 * Reads, replaces, renames and persists the date filter for one filterable view inside a workspace
 * UI configuration, and manages the shared list of saved date filters. The view type fixed at
 * construction picks which section of the configuration each call touches, and the code review and
 * merge request views share one section. The configuration only arrives later through
 * SetWorkspaceUIConfiguration, so until then reads return null and every write returns without
 * doing anything. Each write that gets past its guard saves the whole configuration to the
 * workspace given to the constructor.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.Filters.Date
{
    public class DateFilterConfig : IFilterConfig<DateFilter>
    {
        public DateFilterConfig(WorkspaceInfo wkInfo, FilterableViewType viewType)
        {
            mWkInfo = wkInfo;
            mViewType = viewType;
        }

        void IFilterConfig<DateFilter>.SetWorkspaceUIConfiguration(
            WorkspaceUIConfiguration config)
        {
            mConfig = config;
        }

        /// <summary>
        /// Returns null both when no configuration has been set and when the view type has no date
        /// filter section, so callers cannot tell these two cases apart.
        /// </summary>
        DateFilter IFilterConfig<DateFilter>.GetCurrentFilter()
        {
            if (mViewType == FilterableViewType.BranchExplorerView)
                return mConfig?.DisplayOptions.DateFilter;

            if (mViewType == FilterableViewType.BranchesView)
                return mConfig?.BranchesViewFilters.DateFilter;

            if (mViewType == FilterableViewType.ChangesetsView)
                return mConfig?.ChangesetsViewFilters.DateFilter;

            if (mViewType == FilterableViewType.LabelsView)
                return mConfig?.LabelsViewFilters.DateFilter;

            if (mViewType == FilterableViewType.AttributesView)
                return mConfig?.AttributesViewFilters.DateFilter;

            if (mViewType == FilterableViewType.CodeReviewsView ||
                mViewType == FilterableViewType.MergeRequestsView)
                return mConfig?.CodeReviewsViewFilters.DateFilter;

            if (mViewType == FilterableViewType.ShelvesView)
                return mConfig?.ShelvesViewFilters.DateFilter;

            return null;
        }

        /// <summary>
        /// Needs both the configuration and the workspace, because saving targets the workspace. If
        /// the view type matches none of the branches, nothing is assigned but the configuration is
        /// still saved.
        /// </summary>
        void IFilterConfig<DateFilter>.SetCurrentFilter(DateFilter newFilter)
        {
            if (mConfig == null ||
                mWkInfo == null)
                return;

            if (mViewType == FilterableViewType.BranchExplorerView)
                mConfig.DisplayOptions.DateFilter = newFilter;

            if (mViewType == FilterableViewType.BranchesView)
                mConfig.BranchesViewFilters.DateFilter = newFilter;

            if (mViewType == FilterableViewType.ChangesetsView)
                mConfig.ChangesetsViewFilters.DateFilter = newFilter;

            if (mViewType == FilterableViewType.LabelsView)
                mConfig.LabelsViewFilters.DateFilter = newFilter;

            if (mViewType == FilterableViewType.AttributesView)
                mConfig.AttributesViewFilters.DateFilter = newFilter;

            if (mViewType == FilterableViewType.CodeReviewsView ||
                mViewType == FilterableViewType.MergeRequestsView)
                mConfig.CodeReviewsViewFilters.DateFilter = newFilter;

            if (mViewType == FilterableViewType.ShelvesView)
                mConfig.ShelvesViewFilters.DateFilter = newFilter;

            mConfig.Save(mWkInfo);
        }

        /// <summary>
        /// Changes the name on the filter object already stored for the view instead of replacing
        /// that object, so anything holding the same instance sees the new name.
        /// </summary>
        void IFilterConfig<DateFilter>.RenameCurrentFilter(string newName)
        {
            if (mConfig == null ||
                mWkInfo == null)
                return;

            if (mViewType == FilterableViewType.BranchExplorerView)
                mConfig.DisplayOptions.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.BranchesView)
                mConfig.BranchesViewFilters.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.ChangesetsView)
                mConfig.ChangesetsViewFilters.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.LabelsView)
                mConfig.LabelsViewFilters.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.AttributesView)
                mConfig.AttributesViewFilters.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.CodeReviewsView ||
                mViewType == FilterableViewType.MergeRequestsView)
                mConfig.CodeReviewsViewFilters.DateFilter.FilterName = newName;

            if (mViewType == FilterableViewType.ShelvesView)
                mConfig.ShelvesViewFilters.DateFilter.FilterName = newName;

            mConfig.Save(mWkInfo);
        }

        /// <summary>
        /// Appends without looking for an equal entry, so saving the same filter twice stores it
        /// twice.
        /// </summary>
        void IFilterConfig<DateFilter>.SaveFilter(DateFilter filter)
        {
            if (mConfig == null ||
                mWkInfo == null)
                return;

            mConfig.DateFilters.Add(filter);

            mConfig.Save(mWkInfo);
        }

        /// <summary>
        /// As List.Remove does, removes only the first entry equal to the filter, and saves even
        /// when nothing matched.
        /// </summary>
        void IFilterConfig<DateFilter>.RemoveSavedFilter(DateFilter filter)
        {
            if (mConfig == null ||
                mWkInfo == null)
                return;

            mConfig.DateFilters.Remove(filter);

            mConfig.Save(mWkInfo);
        }

        void IFilterConfig<DateFilter>.RenameSavedFilter(
            DateFilter filter, string newName)
        {
            // Also needs a non-null saved list, because the loop below enumerates it.
            if (mConfig == null ||
                mConfig.DateFilters == null ||
                mWkInfo == null)
                return;

            // Finds the first saved filter equal to the argument by DateFilter.Equals, renames
            // that stored instance and stops, so later equal entries keep their names. The
            // configuration is saved even when no entry matched.
            foreach (DateFilter value in mConfig.DateFilters)
            {
                if (!value.Equals(filter))
                    continue;

                value.FilterName = newName;
                break;
            }

            mConfig.Save(mWkInfo);
        }

        List<DateFilter> IFilterConfig<DateFilter>.GetSavedFilters()
        {
            // Null until a configuration has been set.
            return mConfig?.DateFilters;
        }

        /// <summary>
        /// Set only through SetWorkspaceUIConfiguration; a null value means no configuration has
        /// been provided yet.
        /// </summary>
        WorkspaceUIConfiguration mConfig;
        readonly WorkspaceInfo mWkInfo;
        readonly FilterableViewType mViewType;
    }
}

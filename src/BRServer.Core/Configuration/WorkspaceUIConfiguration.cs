/*
 * Holds the Branch Explorer UI settings (rules, filter lists, per-view filters, panel and zoom
 * state) and keeps one process-wide cached instance for one workspace at a time. Get loads through
 * WorkspaceUIConfigurationLoader on a cache miss, and Save writes the whole object to the
 * workspace's local file.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public class DisplayFilters
    {
        public DateFilter DateFilter;
        public BranchFilter BranchFilter;
        public UserFilter UserFilter;
    }

    /// <summary>
    /// Unlike DisplayFilters it has no branch filter, and it adds status, reviewer and
    /// merge-request filters.
    /// </summary>
    public class CodeReviewFilters
    {
        public DateFilter DateFilter;
        public UserFilter UserFilter;
        public CodeReviewStatus StatusFilter;
        public UserFilter ReviewerFilter;
        public CodeReviewStatus ReviewersStatusFilter;
        public MergeRequestStatusFilter MergeRequestStatusFilter;
    }

    public class WorkspaceUIConfiguration
    {
        public List<Rule> Rules;
        public DisplayOptions DisplayOptions;

        public List<DateFilter> DateFilters;
        public List<UserFilter> UserFilters;
        public List<BranchFilter> BranchFilters;

        public DisplayFilters BranchesViewFilters;
        public DisplayFilters ChangesetsViewFilters;
        public DisplayFilters LabelsViewFilters;
        public DisplayFilters AttributesViewFilters;
        public CodeReviewFilters CodeReviewsViewFilters;
        public DisplayFilters ShelvesViewFilters;

        public bool IsOptionsPanelVisible;
        public bool IsNavigatorPanelVisible;
        public bool IsChangeStatsPanelVisible;
        public int VisibleOptionsTabIndex;
        public float ZoomLevel;
        public bool IsLegendVisible;

        /// <summary>
        /// Under the lock, it reloads when nothing is cached or wkInfo differs (by !=) from the
        /// cached workspace. Switching workspaces drops the old instance, so switching back reloads
        /// from disk. Every caller for the same workspace receives the same mutable object.
        /// </summary>
        public static WorkspaceUIConfiguration Get(WorkspaceInfo wkInfo)
        {
            lock (mSyncLock)
            {
                if (mInstance == null || mWkInfo != wkInfo)
                {
                    mWkInfo = wkInfo;
                    mInstance = WorkspaceUIConfigurationLoader.Load(
                        GlobalConfig.Instance,
                        CmConnection.Get().GetWorkspaceTreeHandler(), wkInfo);
                }

                return mInstance;
            }
        }

        /// <summary>
        /// Clears both the instance and its workspace so that the next Get reloads.
        /// </summary>
        public static void ResetForTesting()
        {
            lock (mSyncLock)
            {
                mWkInfo = null;
                mInstance = null;
            }
        }

        public void Save(WorkspaceInfo wkInfo)
        {
            // Temporary workspaces are never written.
            if (wkInfo.IsTemporary)
                return;

            // Always targets the local file path; after Load the object also holds the entries
            // merged in from the global file, and all of it is passed to the writer.
            WorkspaceUIConfigurationWriter.Write(
                this,
                new ConfigurationFile(WorkspaceUIConfigurationPath.GetLocalWorkspaceUIConfigFilePath(wkInfo)));
        }

        /// <summary>
        /// One lock guards mInstance and mWkInfo together, so they always describe the same
        /// workspace.
        /// </summary>
        static readonly object mSyncLock = new object();
        static WorkspaceUIConfiguration mInstance = null;
        static WorkspaceInfo mWkInfo = null;
    }
}

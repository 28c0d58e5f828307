/*
 * Collects the local cloud drive workspaces that belong to a given organization server and
 * project. The result is delivered either as workspace and repository pairs, or as loaded, sorted
 * item trees split into the current user's drives and the drives shared with them. Both loaders
 * filter through GetCloudDriveWorkspaces and follow the same pattern: show progress, do the API
 * work in the operation delegate, then hide progress and either display the exception or call the
 * interface callback. The tree loader ignores new requests while a previous load is still running,
 * using an instance flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.CloudDrive.Workspaces
{
    /// <summary>
    /// Pairs a local workspace with the repository info fetched for it, so the owner and id are
    /// available without another API call.
    /// </summary>
    public class CloudDriveWorkspace
    {
        public readonly RepositoryInfo RepositoryInfo;
        public readonly WorkspaceInfo WorkspaceInfo;

        internal CloudDriveWorkspace(
            RepositoryInfo repositoryInfo,
            WorkspaceInfo workspaceInfo)
        {
            RepositoryInfo = repositoryInfo;
            WorkspaceInfo = workspaceInfo;
        }
    }

    public class FillCloudWorkspaces
    {
        public interface IAddToCloudDriveDialog
        {
            void CloudDrivesRetrieved(List<CloudDriveWorkspace> workspaces);
        }

        public interface ICloudWorkspacesTree
        {
            void ExpandedTreesRetrieved(
                List<ExpandedTree> myDrives,
                List<ExpandedTree> drivesSharedWithMe);
        }

        /// <summary>
        /// Progress controls are optional; when given, progress is shown before the waiter starts
        /// and hidden in every outcome of the after-operation delegate.
        /// </summary>
        public static void LoadWorkspaces(
            string organization,
            string project,
            IAddToCloudDriveDialog addToCloudDriveDialog,
            IProgressControls progressControls = null)
        {
            if (progressControls != null)
                progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingItems));

            List<CloudDriveWorkspace> workspaces = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    workspaces = GetCloudDriveWorkspaces(organization, project);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The finally block hides progress even on the early return after an
                    // exception, so the callback below runs only on success.
                    try
                    {
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }
                    }
                    finally
                    {
                        if (progressControls != null)
                            progressControls.HideProgress();
                    }

                    addToCloudDriveDialog.CloudDrivesRetrieved(workspaces);
                });
        }

        public void LoadExpandedTrees(
            string organization,
            string project,
            ICloudWorkspacesTree cloudWorkspacesTree,
            IProgressControls progressControls = null)
        {
            // A call made while a load is still running is dropped rather than queued, and its
            // caller gets no callback.
            if (mbIsUpdating)
                return;

            mbIsUpdating = true;

            if (progressControls != null)
                progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingItems));

            List<ExpandedTree> myDrives = new List<ExpandedTree>();
            List<ExpandedTree> drivesSharedWithMe = new List<ExpandedTree>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    var workspaces = GetCloudDriveWorkspaces(organization, project);

                    foreach (var workspace in workspaces)
                    {
                        // Each tree is reloaded and sorted by the localized item column on the
                        // background thread, so the callback receives trees that are already
                        // filled.
                        ExpandedTree expandedTree = new ExpandedTree(
                            workspace.WorkspaceInfo,
                            new LockStatusCache(), null);
                        expandedTree.Reload();
                        expandedTree.Sort(
                            PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn),
                            true);

                        // A drive goes to myDrives only when the repository owner equals the
                        // current user's SEID; every other owner puts it in drivesSharedWithMe.
                        if (workspace.RepositoryInfo.Owner.Equals(UserInfo.Get().GetCurrentSEID()))
                            myDrives.Add(expandedTree);
                        else
                            drivesSharedWithMe.Add(expandedTree);
                    }

                    // Both lists are ordered by root folder name, ignoring case, with the shared
                    // comparer.
                    myDrives.Sort(mComparer);
                    drivesSharedWithMe.Sort(mComparer);
                },
                /*afterOperationDelegate*/ delegate
                {
                    try
                    {
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }
                    }
                    finally
                    {
                        if (progressControls != null)
                            progressControls.HideProgress();

                        // Cleared in finally so that loading is enabled again after both success
                        // and failure; if the flag stayed set after a failure, every later call
                        // would be dropped.
                        mbIsUpdating = false;
                    }

                    // The lists are filled on the background thread and read here only after the
                    // operation delegate has finished.
                    cloudWorkspacesTree.ExpandedTreesRetrieved(
                        myDrives,
                        drivesSharedWithMe);
                });
        }

        /// <summary>
        /// Keeps a workspace when its repository server equals the server resolved from the
        /// organization text and its repository name passes the project rule; only kept workspaces
        /// pay for the extra GetRepositoryInfo call.
        /// </summary>
        static List<CloudDriveWorkspace> GetCloudDriveWorkspaces(
            string organization,
            string project)
        {
            List<CloudDriveWorkspace> cloudDriveWorkspaces = new List<CloudDriveWorkspace>();

            List<WorkspaceInfo> cloudWorkspacesInfo =
                Plastic.API.GetAllCloudDriveWorkspaces();

            // A null list from the API yields an empty result instead of an exception.
            if (cloudWorkspacesInfo == null)
                return cloudDriveWorkspaces;

            foreach (WorkspaceInfo wkInfo in cloudWorkspacesInfo)
            {
                RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

                // The organization is resolved again on each iteration and compared with ordinal
                // string equality, so any spelling difference from repSpec.Server excludes the
                // workspace.
                if (Plastic.API.ResolveServerFromUserInput(organization) !=
                    repSpec.Server)
                {
                    continue;
                }

                if (!RepSpecBelongsToProject(repSpec.Name, project))
                {
                    continue;
                }

                RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                cloudDriveWorkspaces.Add(new CloudDriveWorkspace(repInfo, wkInfo));
            }

            return cloudDriveWorkspaces;
        }

        /// <summary>
        /// With an empty project only names without a slash match, so "docs" matches but
        /// "game/docs" does not. The localized all-projects label matches every name. Any other
        /// project requires the prefix project plus a slash, so "game" matches "game/docs" but not
        /// "gamedev/docs".
        /// </summary>
        static bool RepSpecBelongsToProject(string repSpecName, string project)
        {
            if (string.IsNullOrEmpty(project))
                return !repSpecName.Contains("/");

            if (project == PlasticLocalization.GetString(PlasticLocalization.Name.AllProjects))
                return true;

            return repSpecName.StartsWith(project + "/");
        }

        /// <summary>
        /// Orders trees by the last segment of the root node's full path, ordinal and ignoring
        /// case; null trees sort before non-null ones.
        /// </summary>
        class ExpandedTreeByNameComparer : IComparer<ExpandedTree>
        {
            int IComparer<ExpandedTree>.Compare(ExpandedTree x, ExpandedTree y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                return string.Compare(
                    Path.GetFileName(x.GetRootNode().GetFullPath()),
                    Path.GetFileName(y.GetRootNode().GetFullPath()),
                    StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Set when LoadExpandedTrees starts and cleared in its after-operation finally block.
        /// </summary>
        bool mbIsUpdating;
        readonly ExpandedTreeByNameComparer mComparer = new ExpandedTreeByNameComparer();
    }
}

/*
 * Loads the tree of one changeset for the repository browser on a background thread and hands it
 * to the view, showing progress meanwhile. IsUpdating is true from the start of FillView until its
 * completion callback runs, whether or not loading failed. LoadQueuedBranches separately loads the
 * branches queued in BranchInfoCache in the background, then asks the view to refresh them.
 */
using System;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class FillBrowseRepositoryView
    {
        public bool IsUpdating { get { return mbIsUpdating; } }

        public void FillView(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            long csetId,
            IUpdateView updateView,
            IProgressControls progressControls)
        {
            mbIsUpdating = true;
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingBrowseRepository));

            TreeContent treeContent = null;
            BrowseRepositoryTree browseRepositoryTree = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            // The first delegate does the server work. The second runs after it and reads
            // waiter.Exception, so a failed load shows the error and leaves the view untouched.
            waiter.Execute(
                delegate
                {
                    // The branch cache is cleared before each load so branch data from an earlier
                    // tree is not reused.
                    BranchInfoCache.ClearCache();
                    treeContent = Plastic.API.GetTreeContent(repSpec, "/", csetId, true);
                    // The content must be a SelectorContent; a failed cast surfaces through
                    // waiter.Exception like any other error.
                    browseRepositoryTree = new BrowseRepositoryTree(
                            ((SelectorContent)treeContent).Tree,
                            repSpec,
                            string.Empty,
                            new NodeRelativePath(wkInfo.ClientPath));
                },
                delegate
                {
                    progressControls.HideProgress();
                    mbIsUpdating = false;
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    updateView.UpdateTree(treeContent, browseRepositoryTree);
                });
        }

        public void LoadQueuedBranches(IUpdateView updateView)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                () =>
                {
                    BranchInfoCache.LoadQueuedBranches();
                },
                () =>
                {
                    updateView.UpdateBranches();
                });
        }

        /// <summary>
        /// Implemented by the view; both methods are called from the completion delegates.
        /// </summary>
        public interface IUpdateView
        {
            void UpdateTree(TreeContent treeContent, BrowseRepositoryTree browseRepositoryTree);

            void UpdateBranches();
        }

        bool mbIsUpdating;
    }
}

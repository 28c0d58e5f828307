/*
 * Runs the create, rename and delete workspace actions for the workspaces view. Creation is handed
 * on to CreateWorkspace. Rename and delete each record a feature-use event, show progress, do the
 * work on a background waiter, then hide progress, report any exception and refresh the view.
 * After a successful delete, the optional listener is told which workspaces went away before the
 * view refreshes.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Home.Workspaces
{
    public class WorkspaceOperations
    {
        public interface IDeleteWorkspacesListener
        {
            void OnDeleteWorkspaces(IList<WorkspaceInfo> wkInfos);
        }

        public WorkspaceOperations(
            IWorkspacesRefreshableView workspacesView,
            IProgressControls progressControls,
            IDeleteWorkspacesListener deleteWorkspacesListener)
        {
            mWorkspacesView = workspacesView;
            mProgressControls = progressControls;
            mDeleteWorkspacesListener = deleteWorkspacesListener;
        }

        /// <summary>
        /// Passes the data straight on without checking Result.
        /// </summary>
        public void CreateWorkspace(WorkspaceCreationData wkCreationData)
        {
            PlasticGui.WorkspaceWindow.Home.CreateWorkspace.ForWorkspacesView(
                wkCreationData,
                mProgressControls,
                mWorkspacesView);
        }

        public void RenameWorkspace(WorkspaceRenameData wkRenameData)
        {
            // Result false means the rename was not confirmed, so nothing happens.
            if (!wkRenameData.Result)
                return;

            TrackFeatureUseEvent.For(
                Plastic.API.GetRepositorySpec(wkRenameData.WkInfo),
                "rename workspace");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.RenamingWorkspace,
                    wkRenameData.NewName));

            // Uses GetWaiter, not the modal waiter that the validation classes use.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            WorkspaceInfo workspaceInfoResult = null;

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    workspaceInfoResult = Plastic.API.RenameWorkspace(
                        wkRenameData.WkInfo,
                        wkRenameData.NewName);
                },
            /*afterOperationDelegate*/ delegate
            {
                mProgressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                // The view refreshes and selects the WorkspaceInfo returned by the rename call.
                mWorkspacesView.RefreshAndSelect(workspaceInfoResult);
            });
        }

        public void DeleteWorkspace(IList<WorkspaceInfo> wkInfos)
        {
            // An empty list returns before the alert, which also keeps GetWorkspaceNames from
            // running on an empty list.
            if (wkInfos.Count == 0)
                return;

            if (!DeleteObjectsAlert.ShowAlert(wkInfos.Count))
                return;

            // Only the first workspace's repository is used for the tracking event, whatever the
            // count.
            TrackFeatureUseEvent.For(
                Plastic.API.GetRepositorySpec(wkInfos[0]),
                "delete workspace");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    wkInfos.Count == 1
                        ? PlasticLocalization.Name.RemovingWorkspaceProgress
                        : PlasticLocalization.Name.RemovingWorkspacesProgress,
                    GetWorkspaceNames(wkInfos)));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Workspaces are removed one by one. An exception stops the loop, leaves the
                    // earlier removals done, and skips both the listener and the refresh.
                    foreach (WorkspaceInfo wkInfo in wkInfos)
                    {
                        Plastic.API.RemoveWorkspace(wkInfo);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The listener is optional and may be null.
                    if (mDeleteWorkspacesListener != null)
                        mDeleteWorkspacesListener.OnDeleteWorkspaces(wkInfos);

                    mWorkspacesView.RefreshAndSelect(null);
                });
        }

        /// <summary>
        /// Each name is appended as " name," and the final comma is then removed, so names a and b
        /// give " a, b". Needs at least one entry, since an empty builder has no character to drop.
        /// </summary>
        static string GetWorkspaceNames(IList<WorkspaceInfo> wkInfos)
        {
            StringBuilder aBuilder = new StringBuilder();

            foreach (WorkspaceInfo wkInfo in wkInfos)
            {
                aBuilder.AppendFormat(" {0},", wkInfo.Name);
            }

            aBuilder.Remove(aBuilder.Length - 1, 1);

            return aBuilder.ToString();
        }

        readonly IWorkspacesRefreshableView mWorkspacesView;
        readonly IProgressControls mProgressControls;
        readonly IDeleteWorkspacesListener mDeleteWorkspacesListener;
    }
}

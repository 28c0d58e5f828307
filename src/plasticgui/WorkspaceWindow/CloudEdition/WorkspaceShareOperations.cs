/*
 * Shares a cloud drive workspace with users or groups, removes such shares, lets the current user
 * leave a drive shared with them, and lists a workspace's shares. Each operation shows progress,
 * and its background delegate resolves the workspace to its repository spec and repository id. The
 * background delegate then makes the server call, and the after-operation delegate hides progress
 * and displays any exception. Sharing and unsharing turn security members into SEIDs by name on
 * the workspace's server. Leaving a drive also forces a sync for the organization and polls for up
 * to 60 s for the local workspace to disappear before calling the success delegate.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Workspaces;
using PlasticGui.WorkspaceWindow.Security;

namespace PlasticGui.CloudDrive.Workspaces
{
    public static class WorkspaceShareOperations
    {
        /// <summary>
        /// The caller gets no success callback; it sees only progress starting and stopping, and
        /// any exception displayed.
        /// </summary>
        public static void ShareWorkspace(
            WorkspaceInfo workspaceInfo,
            List<SecurityMember> collaborators,
            IProgressControls progressControls)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.SharingWorkspace));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(workspaceInfo);

                    // The usage event is recorded before any lookup or share call, so it is
                    // tracked even when a later step throws.
                    TrackFeatureUseEvent.For(
                        repSpec,
                        "cloud drive share workspace");

                    // Each member is looked up by name on the same server that hosts the
                    // workspace's repository.
                    List<SEID> collaboratorsSeid = GetSeidsFromSecurityMembers(
                        repSpec.Server,
                        collaborators);

                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    // The share is addressed by server and repository id rather than by the local
                    // workspace.
                    Plastic.API.ShareCloudDriveWorkspace(
                        repSpec.Server,
                        repInfo.Id,
                        collaboratorsSeid);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        /// <summary>
        /// Follows the same steps as ShareWorkspace, but deletes the shares of the listed members.
        /// </summary>
        public static void UnshareWorkspace(
            WorkspaceInfo workspaceInfo,
            List<SecurityMember> collaborators,
            IProgressControls progressControls)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.RemovingDriveShare));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(workspaceInfo);

                    TrackFeatureUseEvent.For(
                        repSpec,
                        "cloud drive unshare workspace");

                    List<SEID> collaboratorsSeid = GetSeidsFromSecurityMembers(
                        repSpec.Server,
                        collaborators);

                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    Plastic.API.DeleteCloudDriveShare(
                        repSpec.Server,
                        repInfo.Id,
                        collaboratorsSeid);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);
                });
        }

        /// <summary>
        /// Removes only the current user's share, then forces an organization sync and waits for
        /// the drive's workspace to leave the local list. successOperationDelegate is called only
        /// when no exception occurred.
        /// </summary>
        public static void UnshareWorkspaceWithMe(
            WorkspaceInfo workspaceInfo,
            IProgressControls progressControls,
            Action successOperationDelegate)
        {
            // Captured by both the operation and the progress delegates; the operation changes it
            // mid-run so the progress text switches from removing the share to waiting for
            // deletion.
            string currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.RemovingDriveShare);

            progressControls.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(workspaceInfo);

                    TrackFeatureUseEvent.For(
                        repSpec,
                        "cloud drive unshare workspace with me");

                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    Plastic.API.DeleteCloudDriveShare(
                        repSpec.Server,
                        repInfo.Id,
                        new List<SEID> { UserInfo.Get().GetCurrentSEID() });

                    CommandFile.RunForceSyncCommandForOrganization(
                        CommandFile.GetCommandFilePath(),
                        repSpec.Server);

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.WaitingForDriveToBeDeleted);

                    // Blocks this background thread for up to 60 polls of 1000 ms; if the
                    // workspace is still listed after that, this returns normally and the success
                    // delegate still runs.
                    WaitForWorkspace.Deleted(repInfo.Id, 60, 1000);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    successOperationDelegate.Invoke();
                },
                /*showProgressDelegate*/ delegate
                {
                    // Re-shows whichever progress step the operation delegate stored last.
                    progressControls.ShowProgress(currentProgressStep);
                });
        }

        /// <summary>
        /// Unlike the other operations, successOperationDelegate runs even after an exception; it
        /// then receives null, because collaborators is assigned only when GetWorkspaceShares
        /// returns.
        /// </summary>
        public static void GetWorkspaceShares(
            WorkspaceInfo workspaceInfo,
            IProgressControls progressControls,
            Action<List<WorkspaceShareInfo>> successOperationDelegate)
        {
            progressControls.ShowProgress("Getting workspace shares...");

            List<WorkspaceShareInfo> collaborators = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(workspaceInfo);
                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    collaborators = Plastic.API.GetWorkspaceShares(
                        repSpec.Server,
                        repInfo.Id);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);

                    successOperationDelegate.Invoke(collaborators);
                });
        }

        /// <summary>
        /// Keeps the input order, adding one entry per member with whatever GetSeidFromName returns
        /// for that member.
        /// </summary>
        static List<SEID> GetSeidsFromSecurityMembers(
            string server,
            List<SecurityMember> collaborators)
        {
            List<SEID> collaboratorsSeids = new List<SEID>();

            foreach (SecurityMember userOrGroup in collaborators)
            {
                SEID seid = ValidateUserGroup.GetSeidFromName(server, userOrGroup.Name);
                collaboratorsSeids.Add(seid);
            }

            return collaboratorsSeids;
        }
    }
}

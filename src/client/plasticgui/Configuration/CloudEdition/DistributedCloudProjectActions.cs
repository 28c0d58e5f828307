/*
 * Sets up a distributed cloud project in a modal background task, pairing a cloud repository with
 * a new local repository and workspace and, optionally, a sync view between them. The worker runs
 * its checks first: the cloud repository must exist, and the local repository, workspace and sync
 * view names must be free. It stops at the first failure with a prefixed message in errorMessage.
 * Only after every check passes does it create the local repository, the workspace and, if
 * requested, the sync view, then wait for a dynamic workspace to mount and save the path as
 * default workspace and root. Thrown exceptions come back through the waiter and take priority
 * over errorMessage in the completion callback.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class DistributedCloudProjectActions
    {
        public static void AsyncCreate(
            CloudProjectCreationData creationData,
            IPlasticDialogCloser dialog,
            IProgressControls progress)
        {
            // Written by the worker at each step and read by the progress callback, so the message
            // shows the step the worker last entered.
            string currentProgressStep = string.Empty;

            string errorMessage = null;

            currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckingCloudRepositoryExists);

            progress.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                    // A null result means the cloud repository was not found; nothing local is
                    // checked or created in that case.
                    RepositoryInfo cloudRepInfo = Plastic.API.GetRepositoryInfo(
                        creationData.GetCloudRepositorySpec());

                    if (cloudRepInfo == null)
                    {
                        errorMessage = CloudProjectActions.CloudRepositoryDoNotExistError(
                            creationData.CloudRepositoryName);
                        return;
                    }

                    // Store cloud server only when entered a valid cloud repository name.
                    SaveCloudServer.ToPlasticGuiConfig(creationData.CloudServer);

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CheckingLocalRepositoryAvailable);

                    // errorMessage is the out target of every check, and each check overwrites it,
                    // so it has to be tested right after each call.
                    InputValidator.CheckRepositoryExists(
                        creationData.GetLocalServerSpec(),
                        creationData.LocalRepositoryName,
                        out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = CloudProjectActions.CreateLocalRepositoryError(errorMessage);
                        return;
                    }

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CheckingWorkspaceAvailable);

                    InputValidator.CheckWorkspaceExists(
                        creationData.WorkspaceName,
                        creationData.WorkspacePath,
                        out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = CloudProjectActions.CreateWorkspaceError(errorMessage);
                        return;
                    }

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CheckingSyncViewNameAvailable);

                    // The sync view name is checked even when CreateSyncView is false.
                    InputValidator.CheckSyncViewExists(
                        creationData.SyncViewName, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = CloudProjectActions.CreateSyncViewError(errorMessage);
                        return;
                    }

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingLocalRepository,
                        creationData.LocalRepositoryName);

                    // localRepInfo is kept for its spec, which the sync view step below needs to
                    // pair the local and cloud repositories.
                    RepositoryInfo localRepInfo = Plastic.API.CreateRepository(
                        creationData.GetLocalServerSpec(),
                        creationData.LocalRepositoryName);

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingWorkspace,
                        creationData.WorkspaceName);

                    // The workspace points at the new local repository, not the cloud one; the
                    // cloud repository appears only in the sync view below.
                    WorkspaceInfo createdWorkspace = creationData.IsDynamicWorkspace ?
                        Plastic.API.CreateDynamicWorkspace(
                            creationData.WorkspacePath,
                            creationData.WorkspaceName,
                            creationData.LocalRepositoryName) :
                        Plastic.API.CreateWorkspace(
                            creationData.WorkspacePath,
                            creationData.WorkspaceName,
                            creationData.LocalRepositoryName);

                    // Both specs come from the RepositoryInfo objects found or created above, so
                    // this step depends on the earlier check having returned a non-null
                    // cloudRepInfo.
                    if (creationData.CreateSyncView)
                    {
                        currentProgressStep = PlasticLocalization.GetString(
                            PlasticLocalization.Name.CreatingSyncView);

                        Plastic.ConfigAPI.CreateSyncView(
                            creationData.SyncViewName,
                            localRepInfo.GetRepSpec(),
                            cloudRepInfo.GetRepSpec());
                    }

                    if (creationData.IsDynamicWorkspace)
                    {
                        currentProgressStep = PlasticLocalization.GetString(
                            PlasticLocalization.Name.WaitingForDynamicWorkspaceToBeMounted, createdWorkspace.Name);

                        // The 30 second cap bounds the mount wait; the default workspace is saved
                        // only after it.
                        TimeSpan waitTimeOut = TimeSpan.FromSeconds(30);
                        CmConnection.Get().GetWorkspaceHandler().
                            WaitUntilDynamicWorkspaceIsMounted(createdWorkspace, waitTimeOut);
                    }

                    Plastic.ConfigAPI.SaveDefaultWorkspace(creationData.WorkspacePath);
                    Plastic.ConfigAPI.SaveDefaultWorkspaceRoot(creationData.WorkspacePath);
                },
                () =>
                {
                    progress.HideProgress();

                    // Exceptions are reported first, a failed check comes next, and only success
                    // closes the dialog.
                    if (waiter.Exception != null)
                    {
                        progress.ShowError(waiter.Exception.Message);
                        return;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progress.ShowError(errorMessage);
                        return;
                    }

                    dialog.CloseDialog();
                },
                () => { progress.ShowProgress(currentProgressStep); });
        }
    }
}

/*
 * Creates a cloud drive workspace on a background thread. It then writes a force-sync command for
 * it, waits until the workspace appears, and shares it if there are collaborators.
 * currentProgressStep is updated by the worker at each stage and shown by the progress delegate.
 * On success the created WorkspaceInfo is passed to the optional callback.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.CloudDrive.Workspaces
{
    public static class CreateWorkspaceOperation
    {
        public static void CreateWorkspace(
            WorkspaceCreationData workspaceCreationData,
            IPlasticAPI plasticApi,
            IProgressControls progressControls,
            System.Action<WorkspaceInfo> successOperationDelegate)
        {
            // A creation dialog result of false means nothing to do. No progress is shown and no
            // thread is started.
            if (!workspaceCreationData.Result)
                return;

            string currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingCloudWorkspace,
                workspaceCreationData.WorkspaceName);

            progressControls.ShowProgress(currentProgressStep);

            WorkspaceInfo createdWorkspace = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RepId repId = plasticApi.CreateCloudDriveWorkspace(
                        workspaceCreationData.CloudServer,
                        workspaceCreationData.WorkspaceName);

                    currentProgressStep = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.WaitingForDriveMessage),
                        workspaceCreationData.WorkspaceName);

                    // The force-sync command is written before waiting, so the wait can observe
                    // the new workspace once the sync picks it up.
                    CommandFile.RunForceSyncCommandForWorkspace(
                        CommandFile.GetCommandFilePath(), workspaceCreationData.CloudServer, repId);

                    // Blocks the worker thread in WaitForWorkspace.Created. Its result is what
                    // successOperationDelegate later receives.
                    createdWorkspace = WaitForWorkspace.Created(repId, 60, 1000);

                    if (!workspaceCreationData.HasCollaborators())
                        return;

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.SharingWorkspace);

                    // Sharing happens only after the wait. If it throws, the workspace still
                    // exists but the exception is displayed and the success callback is skipped.
                    plasticApi.ShareCloudDriveWorkspace(
                        workspaceCreationData.CloudServer,
                        repId,
                        workspaceCreationData.Collaborators);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The callback is optional here, unlike in DeleteWorkspaceOperation.
                    if (successOperationDelegate != null)
                        successOperationDelegate(createdWorkspace);
                },
                /*progressOperationDelegate*/ delegate
                {
                    progressControls.ShowProgress(currentProgressStep);
                }
            );
        }
    }
}

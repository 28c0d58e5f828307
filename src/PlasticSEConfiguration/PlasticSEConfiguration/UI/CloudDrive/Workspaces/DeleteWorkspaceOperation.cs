/*
 * Deletes the cloud drive workspace behind a WorkspaceInfo. It resolves the repository on a
 * background thread, deletes it, asks the organization to force-sync, and waits until it is gone.
 * The progress text changes as the worker moves through these steps.
 */
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.CloudDrive.Workspaces
{
    public class DeleteWorkspaceOperation
    {
        public static void DeleteWorkspace(
            WorkspaceInfo workspaceInfo,
            IProgressControls progressControls,
            System.Action successOperationDelegate)
        {
            string currentProgressStep =
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingDrive);

            progressControls.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Resolving the repository spec and info happens on the worker because both go
                    // through Plastic.API.
                    RepositorySpec repSpec = Plastic.API.GetRepositorySpec(
                        workspaceInfo);

                    TrackFeatureUseEvent.For(repSpec, "cloud drive delete workspace");

                    RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);
                    Plastic.API.DeleteCloudDriveWorkspace(repSpec.Server, repInfo.Id);

                    // repSpec.Server is used as the organization, so the whole organization is
                    // re-synced rather than one workspace.
                    CommandFile.RunForceSyncCommandForOrganization(
                        CommandFile.GetCommandFilePath(),
                        repSpec.Server);

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.WaitingForDriveToBeDeleted);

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

                    // Called without a null check, so callers must pass a non-null delegate.
                    successOperationDelegate();
                },
                /*progressOperationDelegate*/ delegate
                {
                    progressControls.ShowProgress(currentProgressStep);
                }
            );
        }
    }
}

/*
 * Proposes a workspace name that no repository on the organization's server already uses. The
 * repository list is fetched on a thread waiter and the adjusted name is passed to the view. In
 * the after-operation delegate progress is hidden first, and the view is called only when no
 * exception occurred.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.CloudDrive.Workspaces
{
    public class FillCreateWorkspaceView
    {
        public interface ICreateWorkspaceView
        {
            void WorkspaceNameRetrieved(string workspaceName);
        }

        public static void LoadWorkspaceName(
            string organization,
            string proposedWorkspaceName,
            IPlasticAPI plasticApi,
            IProgressControls progressControls,
            ICreateWorkspaceView createWorkspaceView)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingRepositories));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    List<RepositoryInfo> allRepositories =
                        plasticApi.GetAllRepositories(organization, true /*sameServer*/);

                    // The captured parameter is overwritten in the operation delegate and read in
                    // the after-operation delegate, so the view receives the adjusted name, not
                    // the one passed in.
                    proposedWorkspaceName = RepositoryNameChecker.GetNonExistingRepositoryName(
                        proposedWorkspaceName,
                        allRepositories.Select(repInfo => repInfo.Name));
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    createWorkspaceView.WorkspaceNameRetrieved(proposedWorkspaceName);
                });
        }
    }
}

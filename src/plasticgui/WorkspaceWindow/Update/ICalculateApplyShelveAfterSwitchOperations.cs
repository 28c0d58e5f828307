/*
 * Contract that builds IApplyShelveAfterSwitchOperations for a workspace, a repository and a
 * shelveset id.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Update
{
    public interface ICalculateApplyShelveAfterSwitchOperations
    {
        IApplyShelveAfterSwitchOperations CalculateApplyShelve(
            WorkspaceInfo wkInfo, RepositoryInfo repInfo, long shelvesetId);
    }
}

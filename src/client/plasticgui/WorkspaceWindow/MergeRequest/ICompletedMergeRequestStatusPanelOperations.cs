/*
 * Contract with one parameterless operation, HideBranch, that returns nothing.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface ICompletedMergeRequestStatusPanelOperations
    {
        void HideBranch();
    }
}

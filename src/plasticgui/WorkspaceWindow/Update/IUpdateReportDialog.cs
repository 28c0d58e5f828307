/*
 * Contract with one parameterless Reload call.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IUpdateReportDialog
    {
        void Reload();
    }
}

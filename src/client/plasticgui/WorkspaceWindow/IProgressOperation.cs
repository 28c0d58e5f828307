/*
 * Contract with a single parameterless Cancel call that returns nothing.
 */
namespace PlasticGui.WorkspaceWindow
{
    public interface IProgressOperation
    {
        void Cancel();
    }
}

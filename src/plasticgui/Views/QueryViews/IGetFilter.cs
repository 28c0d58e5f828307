/*
 * Contract with Get returning a Filter and a parameterless Clear.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IGetFilter
    {
        Filter Get();
        void Clear();
    }
}

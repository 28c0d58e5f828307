/*
 * Contract with Get returning a string and a parameterless Clear.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IGetFilterText
    {
        string Get();
        void Clear();
    }
}

/*
 * Contract with one parameterless Get that returns a query string.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IGetQueryText
    {
        string Get();
    }
}

/*
 * Contract taking a query string through LoadQuery or through UpdateBeginningQuery.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public interface IQueryPanel
    {
        void LoadQuery(string query);
        void UpdateBeginningQuery(string query);
    }
}

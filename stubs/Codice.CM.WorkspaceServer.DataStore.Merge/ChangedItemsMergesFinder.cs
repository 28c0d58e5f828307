// Stand-in for the workspace server's finder of merged items (Codice.CM.WorkspaceServer.DataStore.Merge): merges are
// not stood in, so it finds none.
namespace Codice.CM.WorkspaceServer.DataStore.Merge
{
    public class ChangedItemsMergesFinder
    {
    }
}

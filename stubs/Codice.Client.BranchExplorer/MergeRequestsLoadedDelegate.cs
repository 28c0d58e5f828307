// Stand-in for MergeRequestsLoadedDelegate of the client core's branch explorer (Codice.Client.BranchExplorer): tells that a branch's merge requests loaded.
namespace Codice.Client.BranchExplorer
{
    public delegate void MergeRequestsLoadedDelegate();
}

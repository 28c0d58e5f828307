// Stand-in for MergeRequestsLoadFailedDelegate of the client core's branch explorer (Codice.Client.BranchExplorer): tells that a branch's merge requests failed to load.
namespace Codice.Client.BranchExplorer
{
    public delegate void MergeRequestsLoadFailedDelegate();
}

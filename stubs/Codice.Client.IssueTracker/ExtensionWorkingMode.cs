// Stand-in for ExtensionWorkingMode of the client core (Codice.Client.IssueTracker): whether tasks go with branches or changesets.
namespace Codice.Client.IssueTracker
{
    public enum ExtensionWorkingMode
    {
        None,
        TaskOnBranch,
        TaskOnChangeset
    }
}

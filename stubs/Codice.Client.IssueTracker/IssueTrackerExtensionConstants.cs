// Stand-in for IssueTrackerExtensionConstants of the client core (Codice.Client.IssueTracker): the arguments
// issue tracker extensions start the GUI with.
namespace Codice.Client.IssueTracker
{
    public static class IssueTrackerExtensionConstants
    {
        public const string BRANCH_DIFF_PARAMETER = "--branch";
        public const string CSET_DIFF_PARAMETER = "--changeset";
    }
}

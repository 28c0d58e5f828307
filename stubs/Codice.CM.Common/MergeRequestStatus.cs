// Stand-in for MergeRequestStatus of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum MergeRequestStatus
    {
        Closed,
        Completed,
        Declined,
        Draft,
        Merged,
        None,
        Open
    }
}

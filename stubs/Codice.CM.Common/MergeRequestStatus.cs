// Stand-in for MergeRequestStatus of the client core (Codice.CM.Common), with the numbers queries compare
// (mergerequeststatus = 3: open).
namespace Codice.CM.Common
{
    public enum MergeRequestStatus
    {
        Closed = 2,
        Completed = 5,
        Declined = 6,
        Draft = 1,
        Merged = 4,
        None = 0,
        Open = 3
    }
}

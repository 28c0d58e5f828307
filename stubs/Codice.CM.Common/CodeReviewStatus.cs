// Stand-in for CodeReviewStatus of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum CodeReviewStatus
    {
        All,
        Approved,
        None,
        Pending,
        Rejected,
        Review,
        Reviewed,
        ReworkRequired,
        UnderReview,
        Unknown
    }
}

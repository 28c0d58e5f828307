// Stand-in for CodeReviewIconType of the product's diff viewer (Codice.CM.Client.Differences.CodeReview): the icon a review comment shows in the diff margin.
namespace Codice.CM.Client.Differences.CodeReview
{
    public enum CodeReviewIconType
    {
        None,
        Comment,
        Question,
        ChangeRequest,
        Discard,
        Approve,
        Consolidate
    }
}

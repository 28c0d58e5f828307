// Stand-in for CodeReviewCommentType of the client core (Codice.CM.Common): the kind of a review comment.
namespace Codice.CM.Common
{
    public enum CodeReviewCommentType
    {
        Comment,
        Question,
        RequestChange,
        Discarded,
        StatusChange,
        Conversation
    }
}

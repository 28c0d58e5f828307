// Stand-in for ReviewCommentInfo of the client core (Codice.CM.Common): the stored state of an edited review comment.
namespace Codice.CM.Common
{
    public class ReviewCommentInfo
    {
        public long Id;

        public string Comment;

        public CodeReviewCommentType Type;
    }
}

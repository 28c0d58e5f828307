/*
 * Pairs a code review comment with an integer indent that the caller supplies; both values are set
 * once in the constructor and cannot be reassigned.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public class CodeReviewCommentIndented
    {
        public readonly int Indent;
        public readonly CodeReviewCommentInfo Comment;

        public CodeReviewCommentIndented(CodeReviewCommentInfo comment, int indent)
        {
            Indent = indent;
            Comment = comment;
        }
    }
}

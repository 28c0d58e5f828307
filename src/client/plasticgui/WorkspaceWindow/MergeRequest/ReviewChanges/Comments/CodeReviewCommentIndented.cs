/*
 * Pairs a code review comment with an integer indent, both fixed at construction and exposed as
 * read-only fields.
 */
using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public class CodeReviewCommentIndented
    {
        public readonly int Indent;
        public readonly CodeReviewCommentInfo Comment;

        public CodeReviewCommentIndented(
            CodeReviewCommentInfo comment,
            int indent)
        {
            Indent = indent;
            Comment = comment;
        }
    }
}

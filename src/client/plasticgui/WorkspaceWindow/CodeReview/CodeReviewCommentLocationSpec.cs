/*
 * Turns a review comment's location spec into a line number, or -1 when it is not an integer.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public class CodeReviewCommentLocationSpec
    {
        public static int GetLine(CodeReviewCommentInfo codeReviewComment)
        {
            int result;
            if (int.TryParse(codeReviewComment.LocationSpec, out result))
                return result;

            return -1;
        }
    }
}

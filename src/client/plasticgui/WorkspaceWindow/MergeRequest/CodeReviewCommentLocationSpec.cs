/*
 * Reads a code review comment's location spec as a line number, giving -1 when it isn't an
 * integer.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class CodeReviewCommentLocationSpec
    {
        public static int GetLine(CodeReviewCommentInfo codeReviewComment)
        {
            int line;
            if (int.TryParse(codeReviewComment.LocationSpec, out line))
                return line;

            return -1;
        }
    }
}

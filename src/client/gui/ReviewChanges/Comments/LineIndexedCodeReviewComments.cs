/*
 * Groups comments by the line number read from their location spec, keeping each line's comments
 * in the order they were added. Looking up a line with no comments returns null. GetComments
 * returns the stored list itself, so changing it changes the index.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public class LineIndexedCodeReviewComments
    {
        public List<int> GetLines()
        {
            // Returns a new list of keys in the dictionary's enumeration order, which is not
            // sorted by line.
            return mComments.Keys.ToList();
        }

        public List<CodeReviewCommentInfo> GetComments(int line)
        {
            List<CodeReviewCommentInfo> result;

            if (!mComments.TryGetValue(line, out result))
                return null;

            return result;
        }

        /// <summary>
        /// Builds the indented thread order of that line's comments through
        /// CodeReviewCommentsIndentation.
        /// </summary>
        public List<CodeReviewCommentIndented> GetIndentedComments(int line)
        {
            List<CodeReviewCommentInfo> result;
            if (!mComments.TryGetValue(line, out result))
                return null;

            return CodeReviewCommentsIndentation.Build(result);
        }

        public void Add(CodeReviewCommentInfo codeReviewComment)
        {
            int key = CodeReviewCommentLocationSpec.GetLine(codeReviewComment);

            Add(key, codeReviewComment);
        }

        void Add(int line, CodeReviewCommentInfo codeReviewComment)
        {
            List<CodeReviewCommentInfo> comments;

            if (!mComments.TryGetValue(line, out comments))
            {
                comments = new List<CodeReviewCommentInfo>();
                mComments.Add(line, comments);
            }

            comments.Add(codeReviewComment);
        }

        Dictionary<int, List<CodeReviewCommentInfo>> mComments =
            new Dictionary<int, List<CodeReviewCommentInfo>>();
    }
}

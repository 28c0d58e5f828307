/*
 * Groups review comments by the code line they belong to, reading the line from each comment's
 * location spec on Add. Comments keep insertion order within each line's list. GetIndentedComments
 * hands a line's list to CodeReviewCommentsIndentation.Build for display.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public class LineIndexedCodeReviewComments
    {
        public List<int> GetLines()
        {
            // Returns a copy of the keys in the dictionary's enumeration order, not sorted.
            return mComments.Keys.ToList();
        }

        /// <summary>
        /// Returns the stored list itself, so changes to it alter the index; a line without
        /// comments gives null.
        /// </summary>
        public List<CodeReviewCommentInfo> GetComments(int line)
        {
            List<CodeReviewCommentInfo> comments;
            if (!mComments.TryGetValue(line, out comments))
                return null;

            return comments;
        }

        public List<CodeReviewCommentIndented> GetIndentedComments(int line)
        {
            List<CodeReviewCommentInfo> comments;
            if (!mComments.TryGetValue(line, out comments))
                return null;

            // The indentation is rebuilt on every call, so later Adds show up in the next result.
            return CodeReviewCommentsIndentation.Build(comments);
        }

        public void Add(CodeReviewCommentInfo codeReviewComment)
        {
            int line = CodeReviewCommentLocationSpec.GetLine(codeReviewComment);
            Add(line, codeReviewComment);
        }

        void Add(int line, CodeReviewCommentInfo codeReviewComment)
        {
            List<CodeReviewCommentInfo> lineComments;
            if (!mComments.TryGetValue(line, out lineComments))
            {
                lineComments = new List<CodeReviewCommentInfo>();
                mComments.Add(line, lineComments);
            }

            lineComments.Add(codeReviewComment);
        }

        Dictionary<int, List<CodeReviewCommentInfo>> mComments =
            new Dictionary<int, List<CodeReviewCommentInfo>>();
    }
}

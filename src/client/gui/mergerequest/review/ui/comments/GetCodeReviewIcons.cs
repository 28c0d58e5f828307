/*
 * Builds line-indexed icon lists from line-indexed comments, with each icon type taken from
 * GetCodeReviewIconType. Each line gets one icon per comment stored on it, replies included, in
 * the same order as that line's comments.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Client.Differences.CodeReview;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class GetCodeReviewIcons
    {
        public static LineIndexedCodeReviewIcons From(
            LineIndexedCodeReviewComments comments)
        {
            LineIndexedCodeReviewIcons codeReviewIcons =
                new LineIndexedCodeReviewIcons();

            // Every line comes from the comments index itself, so GetComments finds a list for
            // each one.
            foreach (int line in comments.GetLines())
                codeReviewIcons.Add(line, GetIcons(comments.GetComments(line)));

            return codeReviewIcons;
        }

        static List<CodeReviewIcon> GetIcons(List<CodeReviewCommentInfo> comments)
        {
            List<CodeReviewIcon> icons = new List<CodeReviewIcon>();

            foreach (CodeReviewCommentInfo comment in comments)
            {
                icons.Add(new CodeReviewIcon
                {
                    IconType = GetCodeReviewIconType.From(comment.Type)
                });
            }

            return icons;
        }
    }
}

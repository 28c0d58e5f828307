/*
 * Converts comments grouped by line into icons grouped by the same lines. Each line gets one icon
 * per comment, in the order GetComments returns them, each typed through GetCodeReviewIconType. A
 * line holding a Question and then a Comment gets a Question icon followed by a Comment icon.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.CodeReview;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class GetCodeReviewIcons
    {
        public static LineIndexedCodeReviewIcons From(
            LineIndexedCodeReviewComments comments)
        {
            LineIndexedCodeReviewIcons icons = new LineIndexedCodeReviewIcons();

            foreach (int line in comments.GetLines())
            {
                icons.Add(line, GetIcons(comments.GetComments(line)));
            }

            return icons;
        }

        static List<CodeReviewIcon> GetIcons(
            List<Codice.CM.Common.CodeReviewCommentInfo> comments)
        {
            List<CodeReviewIcon> result = new List<CodeReviewIcon>();

            foreach (Codice.CM.Common.CodeReviewCommentInfo comment in comments)
            {
                result.Add(new CodeReviewIcon()
                {
                    IconType = GetCodeReviewIconType.From(comment.Type)
                });
            }

            return result;
        }
    }
}

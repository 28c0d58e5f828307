/*
 * Collects the ids of indented review comments into a set, dropping duplicates; an empty list
 * gives an empty set.
 */
using System.Collections.Generic;

using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class GetCommentIds
    {
        public static HashSet<long> From(List<CodeReviewCommentIndented> comments)
        {
            HashSet<long> commentIds = new HashSet<long>();

            foreach (CodeReviewCommentIndented comment in comments)
            {
                commentIds.Add(comment.Comment.Id);
            }

            return commentIds;
        }
    }
}

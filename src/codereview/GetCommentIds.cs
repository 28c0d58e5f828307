/*
 * Collects the ids of the comments in an indented comment list into a set, so duplicate ids
 * collapse and membership checks are cheap. An empty list gives an empty set.
 */
using System.Collections.Generic;

using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public static class GetCommentIds
    {
        public static HashSet<long> From(List<CodeReviewCommentIndented> comments)
        {
            HashSet<long> result = new HashSet<long>();
            
            foreach (CodeReviewCommentIndented node in comments)
                result.Add(node.Comment.Id);

            return result;
        }
    }
}

/*
 * Answers whether a comment has direct replies, or a direct reply of type Discarded, by scanning a
 * list from start to end. Only immediate children, matched by ParentCommentId, are checked; deeper
 * replies are not.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class HasCommentReply
    {
        /// <summary>
        /// Indent plays no part; only the parent id is compared.
        /// </summary>
        public static bool Any(long commentId, List<CodeReviewCommentIndented> comments)
        {
            foreach (CodeReviewCommentIndented comment in comments)
            {
                if (comment.Comment.ParentCommentId == commentId)
                    return true;
            }

            return false;
        }

        public static bool AnyDiscarded(
            long commentId, List<CodeReviewCommentIndented> comments)
        {
            foreach (CodeReviewCommentIndented comment in comments)
            {
                if (IsDiscardedChild(comment.Comment, commentId))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The foreach casts each element to CodeReviewCommentInfo, so the list must hold only
        /// those or the loop throws InvalidCastException.
        /// </summary>
        public static bool AnyDiscarded(long commentId, IList comments)
        {
            foreach (CodeReviewCommentInfo comment in comments)
            {
                if (IsDiscardedChild(comment, commentId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A discarded child is a Discarded reply whose parent id is the given id.
        /// </summary>
        static bool IsDiscardedChild(
            CodeReviewCommentInfo child, long parentCommentId)
        {
            return child.Type == CodeReviewCommentType.Discarded &&
                child.ParentCommentId == parentCommentId;
        }
    }
}

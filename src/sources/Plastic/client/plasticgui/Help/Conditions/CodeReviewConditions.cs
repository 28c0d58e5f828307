/*
 * Builds the help conditions for the code review window from recorded events, the pending-comment
 * state and the reviewer list. The two public Get overloads accept comment summaries of two
 * different CommentSummaryData types. Each reduces its summary to a single boolean, so the private
 * Get holds the one shared list of conditions. A null summary counts as having no pending
 * comments.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary;

namespace PlasticGui.Help.Conditions
{
    public static class CodeReviewConditions
    {
        public static List<Condition> Get(
            GuiHelpEvents events,
            CommentSummaryData comments,
            SEID currentSEID,
            IEnumerable<SEID> reviewers)
        {
            return Get(events, comments != null && comments.HasPendingComments(), currentSEID, reviewers);
        }

        public static List<Condition> Get(
            GuiHelpEvents events,
            PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary.CommentSummaryData comments,
            SEID currentSEID,
            IEnumerable<SEID> reviewers)
        {
            return Get(events, comments != null && comments.HasPendingComments(), currentSEID, reviewers);
        }

        static List<Condition> Get(
            GuiHelpEvents events,
            bool bHasPendingComments,
            SEID currentSEID,
            IEnumerable<SEID> reviewers)
        {
            List<Condition> result = new List<Condition>();

            SecureCondition.Add(
                "codereview-new-comment-count",
                () => events.GetEventCount("codereview-new-comment"),
                result);

            SecureCondition.Add(
                "codereview-apply-change-count",
                () => events.GetEventCount("codereview-apply-change"),
                result);

            bool commentsHasPendingComments = bHasPendingComments;

            SecureCondition.Add(
                "codereview-with-pending-comments",
                () => commentsHasPendingComments,
                result);

            SecureCondition.Add(
                "is-reviewer",
                () => IsReviewer(currentSEID, reviewers),
                result);

            return result;
        }

        /// <summary>
        /// Returns the result of LINQ Contains boxed as object. It is true only when currentSEID
        /// equals one of the reviewers under SEID's default equality; an empty reviewer list gives
        /// false.
        /// </summary>
        static object IsReviewer(
            SEID currentSEID,
            IEnumerable<SEID> reviewers)
        {
            return reviewers.Contains(currentSEID);
        }
    }
}

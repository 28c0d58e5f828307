/*
 * Sorts conversation comments into display buckets by local calendar date relative to today, or to
 * the date of DateTimeForTesting when that is set. It also picks the latest hidden-branch event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    public static class CommentClassifier
    {
        /// <summary>
        /// When set, replaces the current date for every bucket; only its date part is used.
        /// </summary>
        public static DateTime? DateTimeForTesting;

        public static IEnumerable<ConversationComment> GetTodayComments(IEnumerable<ConversationComment> comments)
        {
            // Where is lazy, so today's date is read when the result is enumerated, once per
            // element.
            return comments.Where(c =>
                c.Info.LocalTimeStamp.Date == GetCurrentDateTime());
        }

        public static IEnumerable<ConversationComment> GetYesterdayComments(IEnumerable<ConversationComment> comments)
        {
            return comments.Where(c =>
                c.Info.LocalTimeStamp.Date == GetCurrentDateTime().AddDays(-1));
        }

        public static IEnumerable<ConversationComment> GetLastWeekComments(IEnumerable<ConversationComment> comments)
        {
            // Covers 2 to 7 days ago inclusive: with today the 10th, that is dates from the 3rd
            // through the 8th. Dates later than today fall in no bucket.
            return comments.Where(c =>
                c.Info.LocalTimeStamp.Date <= GetCurrentDateTime().AddDays(-2) &&
                c.Info.LocalTimeStamp.Date >= GetCurrentDateTime().AddDays(-7));
        }

        public static IEnumerable<ConversationComment> GetMoreThanAWeekAgoComments(IEnumerable<ConversationComment> comments)
        {
            return comments.Where(c =>
                c.Info.LocalTimeStamp.Date < GetCurrentDateTime().AddDays(-7));
        }

        public static ConversationComment GetMostRecentHiddenBranchComment(IEnumerable<ConversationComment> comments)
        {
            ConversationComment result = null;
            foreach (ConversationComment comment in comments)
            {
                if (comment.CommentType != ConversationComment.Type.HiddenMergeRequestBranch)
                    continue;

                // The strict greater-than keeps the first of several equal UTC timestamps. Returns
                // null when no hidden-branch comment exists.
                if (result == null || comment.Info.UtcTimeStamp > result.Info.UtcTimeStamp)
                    result = comment;
            }
            return result;
        }

        static DateTime GetCurrentDateTime()
        {
            return DateTimeForTesting.HasValue ?
                DateTimeForTesting.Value.Date : DateTime.Now.Date;
        }
    }
}

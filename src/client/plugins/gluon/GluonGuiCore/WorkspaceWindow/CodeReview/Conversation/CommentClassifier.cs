/*
 * Splits comments into four groups: today, yesterday, two to seven days ago, and older. Each
 * comment's local timestamp date is compared with today's date, or with the date of
 * DateTimeForTesting when that is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlasticGui.WorkspaceWindow.CodeReview.Conversation
{
    public static class CommentClassifier
    {
        public static DateTime? DateTimeForTesting = null;

        public static IEnumerable<ConversationComment> GetTodayComments(
            IEnumerable<ConversationComment> comments)
        {
            // Where is deferred, so the current date is read when the result is enumerated, once
            // per comment.
            return comments.Where(c => c.Info.LocalTimeStamp.Date == GetCurrentDateTime());
        }

        public static IEnumerable<ConversationComment> GetYesterdayComments(
            IEnumerable<ConversationComment> comments)
        {
            return comments.Where(c => c.Info.LocalTimeStamp.Date == GetCurrentDateTime().AddDays(-1));
        }

        public static IEnumerable<ConversationComment> GetLastWeekComments(
            IEnumerable<ConversationComment> comments)
        {
            // Both bounds are inclusive. With today as day 10, this keeps days 3 through 8, while
            // day 2 and earlier go to GetMoreThanAWeekAgoComments. Timestamps after today fall in
            // no group.
            return comments.Where(c => c.Info.LocalTimeStamp.Date <= GetCurrentDateTime().AddDays(-2)
                && c.Info.LocalTimeStamp.Date >= GetCurrentDateTime().AddDays(-7));
        }

        public static IEnumerable<ConversationComment> GetMoreThanAWeekAgoComments(
            IEnumerable<ConversationComment> comments)
        {
            return comments.Where(c => c.Info.LocalTimeStamp.Date < GetCurrentDateTime().AddDays(-7));
        }

        static DateTime GetCurrentDateTime()
        {
            if (DateTimeForTesting.HasValue)
            {
                return DateTimeForTesting.Value.Date;
            }
            else
            {
                return DateTime.Now.Date;
            }
        }
    }
}

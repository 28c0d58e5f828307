/*
 * Turns a flat list of code review comments into summary data: plain comments, change requests and
 * questions, each with an item id, an owner name, one-line preview text and, for changes and
 * questions, a state. BuildCommentSummaryData.From walks the list once and sorts each entry by
 * type, caching revision-to-item lookups so each distinct revision reaches the API once. Change
 * status and question answers come from scanning the whole list again for replies.
 * BuildHeaderTitle turns the three counts into a title. CommentSummaryData holds the three lists
 * and answers counting queries about pending and entire-branch entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

using Plastic = PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Summary
{
    public static class BuildCommentSummaryData
    {
        /// <summary>
        /// A null or empty list gives empty data. Every element must be a CodeReviewCommentInfo,
        /// since the foreach casts each one.
        /// </summary>
        public static CommentSummaryData From(
            RepositorySpec repSpec,
            IList comments)
        {
            CommentSummaryData data = new CommentSummaryData();

            if (comments == null || comments.Count == 0)
                return data;

            // revId/itemId
            Dictionary<long, long> itemIds = new Dictionary<long, long>();

            foreach (CodeReviewCommentInfo comment in comments)
            {
                // Entries whose type is none of the three checked here are dropped from the
                // summary.
                if (comment.Type == CodeReviewCommentType.Comment)
                {
                    // Only Comment-type replies are skipped here. RequestChange and Question
                    // entries are added whether or not they have a parent.
                    if (IsReply(comment))
                        continue;

                    data.Comments.Add(BuildComment(
                        GetItemId(repSpec, comment.RevisionId, itemIds),
                        comment,
                        ResolveUser(repSpec.Server, comment.Owner)));
                }

                if (comment.Type == CodeReviewCommentType.RequestChange)
                {
                    data.Changes.Add(BuildChange(
                        GetItemId(repSpec, comment.RevisionId, itemIds),
                        comment,
                        comments,
                        ResolveUser(repSpec.Server, comment.Owner)));
                }

                if (comment.Type == CodeReviewCommentType.Question)
                {
                    data.Questions.Add(BuildQuestion(
                        GetItemId(repSpec, comment.RevisionId, itemIds),
                        comment,
                        comments,
                        ResolveUser(repSpec.Server, comment.Owner)));
                }
            }

            return data;
        }

        /// <summary>
        /// The user name is fetched from the server for each entry; unlike item ids, it isn't
        /// cached.
        /// </summary>
        static ResolvedUser ResolveUser(
            string server,
            SEID owner)
        {
            return new ResolvedUser(
                owner, Plastic.API.GetUserName(server, owner)); 
        }

        /// <summary>
        /// Only a parent id above zero counts as a reply here.
        /// </summary>
        static bool IsReply(CodeReviewCommentInfo comment)
        {
            return comment.ParentCommentId > 0;
        }

        /// <summary>
        /// Memoises revision-to-item lookups. Example: two comments on revision 42 make one
        /// GetRevisionInfo call; the second call returns the stored item id.
        /// </summary>
        static long GetItemId(
            RepositorySpec repSpec, long revisionId, Dictionary<long, long> itemIds)
        {
            if (itemIds.TryGetValue(revisionId, out long itemId))
                return itemId;

            RevisionInfo revisionInfo = Plastic.API.GetRevisionInfo(repSpec, revisionId);

            itemIds.Add(revisionId, revisionInfo.ItemId);

            return revisionInfo.ItemId;
        }

        /// <summary>
        /// The line comes from the comment's location spec, and the text is shortened through
        /// GetCommentPreview.
        /// </summary>
        static CommentSummaryData.Comment BuildComment(
            long itemId,
            CodeReviewCommentInfo comment,
            ResolvedUser owner)
        {
            return new CommentSummaryData.Comment(
                comment.RepId,
                itemId,
                comment.RevisionId,
                comment.ChangesetId,
                comment.Id,
                CodeReviewCommentLocationSpec.GetLine(comment),
                GetCommentPreview(comment.Comment),
                owner,
                comment.LocalModifiedTimeStamp);
        }

        /// <summary>
        /// The change keeps its applied changeset id, and GetChangeStatus derives its status from
        /// it and from the replies in allComments.
        /// </summary>
        static CommentSummaryData.Change BuildChange(
            long itemId,
            CodeReviewCommentInfo comment,
            IList allComments,
            ResolvedUser owner)
        {
            return new CommentSummaryData.Change(
                comment.RepId,
                itemId,
                comment.RevisionId,
                comment.ChangesetId,
                comment.Id,
                CodeReviewCommentLocationSpec.GetLine(comment),
                GetCommentPreview(comment.Comment),
                comment.AppliedInChangesetId,
                GetChangeStatus(comment, allComments),
                owner,
                comment.LocalModifiedTimeStamp);
        }

        /// <summary>
        /// The answer is the preview of the first reply found in allComments, or the pending text
        /// when there is none.
        /// </summary>
        static CommentSummaryData.Question BuildQuestion(
            long itemId,
            CodeReviewCommentInfo comment,
            IList allComments,
            ResolvedUser owner)
        {
            return new CommentSummaryData.Question(
                comment.RepId,
                itemId,
                comment.RevisionId,
                comment.ChangesetId,
                comment.Id,
                CodeReviewCommentLocationSpec.GetLine(comment),
                GetCommentPreview(comment.Comment),
                GetAnswer(comment.Id, allComments),
                owner,
                comment.LocalModifiedTimeStamp);
        }

        /// <summary>
        /// The checks run in order, so a change applied in a changeset is Done even if a reply
        /// discards it. Example: AppliedInChangesetId 57 gives Done; -1 with a discarding reply
        /// gives Discarded; -1 with neither gives Pending.
        /// </summary>
        static CommentSummaryData.Change.Status GetChangeStatus(
            CodeReviewCommentInfo comment,
            IList allComments)
        {
            if (comment.AppliedInChangesetId != -1)
                return CommentSummaryData.Change.Status.Done;

            if (HasCommentReply.AnyDiscarded(comment.Id, allComments))
                return CommentSummaryData.Change.Status.Discarded;

            return CommentSummaryData.Change.Status.Pending;
        }

        /// <summary>
        /// Scans in list order and returns the preview of the first comment whose parent is
        /// commentId. With no reply it returns the localized pending text, which IsPendingQuestion
        /// later matches.
        /// </summary>
        static string GetAnswer(long commentId, IList allComments)
        {
            foreach (CodeReviewCommentInfo comment in allComments)
            {
                if (comment.ParentCommentId == commentId)
                    return GetCommentPreview(comment.Comment);
            }

            return PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusPending);
        }

        /// <summary>
        /// Null or whitespace text gives an empty string. Newlines, carriage returns and tabs
        /// become spaces and the ends are trimmed, so "a\r\nb" gives "a  b". Text longer than 500
        /// characters is cut to 500 and "..." is appended, 503 characters in all.
        /// </summary>
        static string GetCommentPreview(string comment)
        {
            if (string.IsNullOrWhiteSpace(comment))
                return string.Empty;

            string trimmed = comment
                .Replace('\n', ' ')
                .Replace('\r', ' ')
                .Replace('\t', ' ')
                .Trim();

            if (trimmed.Length <= MAX_COMMENT_LENGTH)
                return trimmed;

            return trimmed.Substring(0, MAX_COMMENT_LENGTH) + "...";
        }

        const int MAX_COMMENT_LENGTH = 500;
    }

    public static class BuildHeaderTitle
    {
        /// <summary>
        /// Empty data gives the bare title. Otherwise only nonzero counts appear, in the order
        /// changes, questions, comments, joined in parentheses. Example: 2 changes, 0 questions and
        /// 1 comment give "Title (2 changes, 1 comment)" with the localized labels.
        /// </summary>
        public static string For(CommentSummaryData data)
        {
            string headerText = PlasticLocalization.GetString(
                PlasticLocalization.Name.ReviewCommentsSummaryTitle);

            if (data.IsEmpty())
                return headerText;

            List<string> parts = new List<string>(3);

            if (data.Changes.Count > 0)
            {
                parts.Add(GetDetailFor(
                    PlasticLocalization.Name.ChangesLabelSingular,
                    PlasticLocalization.Name.ChangesLabelPlural,
                    data.Changes.Count));
            }

            if (data.Questions.Count > 0)
            {
                parts.Add(GetDetailFor(
                    PlasticLocalization.Name.QuestionsLabelSingular,
                    PlasticLocalization.Name.QuestionsLabelPlural,
                    data.Questions.Count));
            }

            if (data.Comments.Count > 0)
            {
                parts.Add(GetDetailFor(
                    PlasticLocalization.Name.CommentsLabelSingular,
                    PlasticLocalization.Name.CommentsLabelPlural,
                    data.Comments.Count));
            }

            return string.Format("{0} ({1})",
                headerText,
                string.Join(", ", parts));
        }

        /// <summary>
        /// The singular label is used only for a count of exactly 1; the label is lowercased with
        /// the current culture and put after the number.
        /// </summary>
        static string GetDetailFor(
            PlasticLocalization.Name label,
            PlasticLocalization.Name labelPlural,
            int count)
        {
            string name = PlasticLocalization.GetString(
                count == 1 ? label : labelPlural).ToLower();

            return string.Format("{0} {1}", count, name);
        }
    }

    /// <summary>
    /// The lists are public and mutable and are filled by BuildCommentSummaryData.From; every query
    /// below reads them as they stand.
    /// </summary>
    public class CommentSummaryData
    {
        public List<Comment> Comments = new List<Comment>();
        public List<Change> Changes = new List<Change>();
        public List<Question> Questions = new List<Question>();

        public bool IsEmpty()
        {
            return Comments.Count == 0 && Changes.Count == 0 && Questions.Count == 0;
        }

        /// <summary>
        /// Counts pending changes owned by currentUser; Equals is called on currentUser, so it must
        /// not be null.
        /// </summary>
        public int GetNumOfPendingChanges(SEID currentUser)
        {
            return Changes.Count(change =>
                IsPendingChange(change.ChangeStatus) &&
                currentUser.Equals(change.Owner.User));
        }

        /// <summary>
        /// Counts questions still holding the pending answer text and owned by currentUser.
        /// </summary>
        public int GetNumOfPendingQuestions(SEID currentUser)
        {
            return Questions.Count(question =>
                IsPendingQuestion(question.AnswerText) &&
                currentUser.Equals(question.Owner.User));
        }

        /// <summary>
        /// Counts changes whose changeset id is -1, the value IsEntireBranchComment tests for.
        /// </summary>
        public int GetEntireBranchChangesCount()
        {
            int changesCount = 0;

            foreach (Change change in Changes)
            {
                if (IsEntireBranchComment(change.ChangesetId))
                    changesCount++;
            }

            return changesCount;
        }

        public int GetEntireBranchQuestionsCount()
        {
            int questionsCount = 0;

            foreach (Question question in Questions)
            {
                if (IsEntireBranchComment(question.ChangesetId))
                    questionsCount++;
            }

            return questionsCount;
        }

        public int GetEntireBranchCommentsCount()
        {
            int commentsCount = 0;

            foreach (Comment comment in Comments)
            {
                if (IsEntireBranchComment(comment.ChangesetId))
                    commentsCount++;
            }

            return commentsCount;
        }

        /// <summary>
        /// Plain comments never make this true; any pending change or unanswered question does,
        /// whoever owns it.
        /// </summary>
        internal bool HasPendingComments()
        {
            if (IsEmpty())
                return false;

            if (HasPendingChanges())
                return true;

            return HasPendingQuestions();
        }

        bool HasPendingChanges()
        {
            foreach (Change change in Changes)
            {
                if (IsPendingChange(change.ChangeStatus))
                    return true;
            }

            return false;
        }

        bool HasPendingQuestions()
        {
            foreach (Question question in Questions)
            {
                if (IsPendingQuestion(question.AnswerText))
                    return true;
            }

            return false;
        }

        static bool IsPendingChange(Change.Status changeStatus)
        {
            return changeStatus == Change.Status.Pending;
        }

        /// <summary>
        /// Matches the exact localized string GetAnswer uses for a question with no reply.
        /// </summary>
        static bool IsPendingQuestion(string answerText)
        {
            return answerText == PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusPending);
        }

        /// <summary>
        /// A changeset id of -1 is what these counts treat as an entire-branch entry.
        /// </summary>
        static bool IsEntireBranchComment(long changesetId)
        {
            return changesetId == -1;
        }

        public class Comment
        {
            public readonly RepId RepId;
            public readonly long ItemId;
            public readonly long RevisionId;
            public readonly long ChangesetId;
            public readonly long CommentId;
            public readonly int Line;
            public readonly string CommentText;
            public readonly ResolvedUser Owner;
            public readonly DateTime ModifiedDate;

            public Comment(
                Codice.CM.Common.RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string commentText,
                ResolvedUser owner,
                DateTime modifiedDate)
            {
                RepId = repId;
                ItemId = itemId;
                RevisionId = revisionId;
                ChangesetId = changesetId;
                CommentId = commentId;
                Line = line;
                CommentText = commentText;
                Owner = owner;
                ModifiedDate = modifiedDate;
            }
        }

        public class Change
        {
            /// <summary>
            /// Set by GetChangeStatus: Done when applied in a changeset, Discarded when a reply
            /// discards it, Pending otherwise.
            /// </summary>
            public enum Status
            {
                Done,
                Pending,
                Discarded
            }

            public readonly RepId RepId;
            public readonly long ItemId;
            public readonly long RevisionId;
            public readonly long ChangesetId;
            public readonly long CommentId;
            public readonly int Line;
            public readonly string ChangeText;
            /// <summary>
            /// -1 here means the change has not been applied, which is what leaves its status
            /// Pending or Discarded.
            /// </summary>
            public readonly long AppliedInChangesetId;
            public readonly Change.Status ChangeStatus;
            public readonly ResolvedUser Owner;
            public readonly DateTime ModifiedDate;

            public Change(
                Codice.CM.Common.RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string changeText,
                long appliedInChangesetId,
                Change.Status changeStatus,
                ResolvedUser owner,
                DateTime modifiedDate)
            {
                RepId = repId;
                ItemId = itemId;
                RevisionId = revisionId;
                ChangesetId = changesetId;
                CommentId = commentId;
                Line = line;
                ChangeText = changeText;
                AppliedInChangesetId = appliedInChangesetId;
                ChangeStatus = changeStatus;
                Owner = owner;
                ModifiedDate = modifiedDate;
            }
        }

        public class Question
        {
            public readonly RepId RepId;
            public readonly long ItemId;
            public readonly long RevisionId;
            public readonly long ChangesetId;
            public readonly long CommentId;
            public readonly int Line;
            public readonly string QuestionText;
            /// <summary>
            /// Holds either the preview of the first reply or the localized pending text.
            /// </summary>
            public readonly string AnswerText;
            public readonly ResolvedUser Owner;
            public readonly DateTime ModifiedDate;

            public Question(
                Codice.CM.Common.RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string questionText,
                string answerText,
                ResolvedUser owner,
                DateTime modifiedDate)
            {
                RepId = repId;
                ItemId = itemId;
                RevisionId = revisionId;
                ChangesetId = changesetId;
                CommentId = commentId;
                Line = line;
                QuestionText = questionText;
                AnswerText = answerText;
                Owner = owner;
                ModifiedDate = modifiedDate;
            }
        }
    }
}

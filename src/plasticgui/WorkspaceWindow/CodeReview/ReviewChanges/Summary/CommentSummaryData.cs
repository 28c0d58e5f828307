/*
 * Holds the three grouped lists filled by BuildCommentSummaryData and answers count queries over
 * them. It counts pending items owned by a given user and entries attached to the whole branch,
 * marked by changeset id -1. It also reports whether anything at all is pending. A change is
 * pending when its status is Pending. A question is pending when its answer text equals the
 * localized pending placeholder that the builder stores for questions with no reply. The nested
 * entry types are immutable once built, while the lists themselves are public fields that the
 * builder fills in place.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary
{
    public class CommentSummaryData
    {
        /// <summary>
        /// These fields start as empty lists. If a field is set to null, IsEmpty and every count
        /// method throw.
        /// </summary>
        public List<Comment> Comments = new List<Comment>();
        public List<Change> Changes = new List<Change>();
        public List<Question> Questions = new List<Question>();

        public bool IsEmpty()
        {
            return Comments.Count == 0 &&
                Changes.Count == 0 &&
                Questions.Count == 0;
        }

        /// <summary>
        /// Counts only pending change requests owned by currentUser; Done and Discarded ones are
        /// excluded. currentUser must be non-null, because Equals is called on it.
        /// </summary>
        public int GetNumOfPendingChanges(SEID currentUser)
        {
            return Changes.Count(
                change => IsPendingChange(change.ChangeStatus) &&
                    currentUser.Equals(change.Owner.User));
        }

        /// <summary>
        /// Counts the current user's own questions whose answer is still the pending placeholder.
        /// </summary>
        public int GetNumOfPendingQuestions(SEID currentUser)
        {
            return Questions.Count(
                question => IsPendingQuestion(question.AnswerText) &&
                    currentUser.Equals(question.Owner.User));
        }

        /// <summary>
        /// Counts change requests whose changeset id is -1, meaning they are attached to the entire
        /// branch rather than to a changeset.
        /// </summary>
        public int GetEntireBranchChangesCount()
        {
            int result = 0;

            foreach (Change change in Changes)
            {
                if (IsEntireBranchComment(change.ChangesetId))
                    result++;
            }

            return result;
        }

        public int GetEntireBranchQuestionsCount()
        {
            int result = 0;

            foreach (Question question in Questions)
            {
                if (IsEntireBranchComment(question.ChangesetId))
                    result++;
            }

            return result;
        }

        public int GetEntireBranchCommentsCount()
        {
            int result = 0;

            foreach (Comment comment in Comments)
            {
                if (IsEntireBranchComment(comment.ChangesetId))
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Unlike the per-user counts, this checks pending items from any owner. Changes are
        /// checked before questions, and it stops at the first match.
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

        static bool IsPendingQuestion(string answerText)
        {
            // Compares with the localized string fetched at call time. This only works because
            // unanswered questions were given exactly this text when they were built.
            return answerText == PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusPending);
        }

        static bool IsEntireBranchComment(long changesetId)
        {
            // For example, an entry on changeset 42 is not a whole-branch entry, while one with -1
            // is.
            return changesetId == -1;
        }

        /// <summary>
        /// A plain top-level comment: its location (repository, item, revision, changeset, line),
        /// its id, its text preview and its resolved owner.
        /// </summary>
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

            public Comment(
                RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string commentText,
                ResolvedUser owner)
            {
                RepId = repId;
                ItemId = itemId;
                RevisionId = revisionId;
                ChangesetId = changesetId;
                CommentId = commentId;
                Line = line;
                CommentText = commentText;
                Owner = owner;
            }
        }

        /// <summary>
        /// A change request. ChangeText holds the preview, and AppliedInChangesetId is -1 until the
        /// change is applied.
        /// </summary>
        public class Change
        {
            public readonly RepId RepId;
            public readonly long ItemId;
            public readonly long RevisionId;
            public readonly long ChangesetId;
            public readonly long CommentId;
            public readonly int Line;
            public readonly string ChangeText;
            public readonly long AppliedInChangesetId;
            public readonly Status ChangeStatus;
            public readonly ResolvedUser Owner;

            public Change(
                RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string changeText,
                long appliedInChangesetId,
                Status changeStatus,
                ResolvedUser owner)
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
            }

            /// <summary>
            /// Done when the change is applied in a changeset, Discarded when a discard reply was
            /// found, and Pending otherwise.
            /// </summary>
            public enum Status
            {
                Done,
                Pending,
                Discarded
            }
        }

        /// <summary>
        /// A question. AnswerText holds the first reply's preview or the pending placeholder.
        /// </summary>
        public class Question
        {
            public readonly RepId RepId;
            public readonly long ItemId;
            public readonly long RevisionId;
            public readonly long ChangesetId;
            public readonly long CommentId;
            public readonly int Line;
            public readonly string QuestionText;
            public readonly string AnswerText;
            public readonly ResolvedUser Owner;

            public Question(
                RepId repId,
                long itemId,
                long revisionId,
                long changesetId,
                long commentId,
                int line,
                string questionText,
                string answerText,
                ResolvedUser owner)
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
            }
        }
    }
}

/*
 * Turns a flat list of code review comments into a CommentSummaryData with three groups: plain
 * comments, change requests and questions. Each entry gets an item id, an owner name resolved on
 * the server, its line and a one-line text preview cut at 500 characters. Item ids are looked up
 * through revision info and cached per revision for the duration of one call. Change requests also
 * get a status, and questions get the text of their first reply or the localized pending text. The
 * full list is rescanned for every change and question.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Summary
{
    public static class BuildCommentSummaryData
    {
        public static CommentSummaryData From(RepositorySpec repSpec, IList comments)
        {
            CommentSummaryData result = new CommentSummaryData();

            // A null or empty list returns a summary whose three lists are empty, and no server
            // calls are made.
            if (comments == null || comments.Count == 0)
                return result;

            // Maps revision id to item id for this call only, so comments on the same revision
            // cost a single revision lookup.
            Dictionary<long, long> itemIds = new Dictionary<long, long>();

            // Each element is cast to CodeReviewCommentInfo, so an element of any other type
            // throws InvalidCastException.
            foreach (CodeReviewCommentInfo comment in comments)
            {
                // Only plain comments drop replies. Change requests and questions are added
                // whatever their parent id, and any other comment type is skipped entirely.
                if (comment.Type == CodeReviewCommentType.Comment)
                {
                    if (IsReply(comment))
                        continue;

                    result.Comments.Add(
                        BuildComment(
                            GetItemId(repSpec, comment.RevisionId, itemIds),
                            comment,
                            ResolveUser(repSpec.Server, comment.Owner)));
                }

                if (comment.Type == CodeReviewCommentType.RequestChange)
                    result.Changes.Add(
                        BuildChange(
                            GetItemId(repSpec, comment.RevisionId, itemIds),
                            comment,
                            comments,
                            ResolveUser(repSpec.Server, comment.Owner)));

                if (comment.Type == CodeReviewCommentType.Question)
                    result.Questions.Add(
                        BuildQuestion(
                            GetItemId(repSpec, comment.RevisionId, itemIds),
                            comment,
                            comments,
                            ResolveUser(repSpec.Server, comment.Owner)));
            }

            return result;
        }

        /// <summary>
        /// Makes one user-name request per summary entry, because owner names are not cached here.
        /// </summary>
        static ResolvedUser ResolveUser(string server, SEID owner)
        {
            return new ResolvedUser(owner, Plastic.API.GetUserName(server, owner));
        }

        static bool IsReply(CodeReviewCommentInfo comment)
        {
            // Only a positive parent id marks a reply, so parent ids of 0 and -1 both count as
            // top-level here.
            return comment.ParentCommentId > 0;
        }

        static long GetItemId(
            RepositorySpec repSpec,
            long revisionId,
            Dictionary<long, long> itemIds)
        {
            long result;

            if (itemIds.TryGetValue(revisionId, out result))
                return result;

            // On a cache miss, one revision-info query fetches the item id, which is then stored
            // for later comments.
            RevisionInfo revInfo = Plastic.API.GetRevisionInfo(repSpec, revisionId);

            itemIds.Add(revisionId, revInfo.ItemId);

            return revInfo.ItemId;
        }

        static CommentSummaryData.Comment BuildComment(
            long itemId, CodeReviewCommentInfo comment, ResolvedUser owner)
        {
            return new CommentSummaryData.Comment(
                comment.RepId,
                itemId,
                comment.RevisionId,
                comment.ChangesetId,
                comment.Id,
                CodeReviewCommentLocationSpec.GetLine(comment),
                GetCommentPreview(comment.Comment),
                owner);
        }

        static CommentSummaryData.Change BuildChange(
            long itemId, CodeReviewCommentInfo comment, IList allComments, ResolvedUser owner)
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
                owner);
        }

        static CommentSummaryData.Question BuildQuestion(
            long itemId, CodeReviewCommentInfo comment, IList allComments, ResolvedUser owner)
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
                owner);
        }

        static CommentSummaryData.Change.Status GetChangeStatus(
            CodeReviewCommentInfo comment, IList allComments)
        {
            // An applied changeset takes precedence over a discard. For example, a change applied
            // in changeset 12 that also has a discarded reply is reported as Done. A value of -1
            // means not applied.
            if (comment.AppliedInChangesetId != -1)
                return CommentSummaryData.Change.Status.Done;

            // Otherwise the status is Discarded when HasCommentReply.AnyDiscarded returns true for
            // this id over the full list, and Pending when it does not.
            if (HasCommentReply.AnyDiscarded(comment.Id, allComments))
                return CommentSummaryData.Change.Status.Discarded;

            return CommentSummaryData.Change.Status.Pending;
        }

        static string GetAnswer(long commentId, IList allComments)
        {
            // The first comment in list order whose parent is this question becomes the answer,
            // and any later replies are ignored.
            foreach (CodeReviewCommentInfo comment in allComments)
            {
                if (comment.ParentCommentId == commentId)
                    return GetCommentPreview(comment.Comment);
            }

            // CommentSummaryData.IsPendingQuestion compares the answer with this same localized
            // text to decide that a question is unanswered.
            return PlasticLocalization.GetString(PlasticLocalization.Name.ChangeStatusPending);
        }

        static string GetCommentPreview(string comment)
        {
            if (string.IsNullOrWhiteSpace(comment))
                return string.Empty;

            // Line breaks and tabs become spaces one for one, so runs of spaces remain. For
            // example, "Fix\r\n\tthis" becomes "Fix   this", with three spaces.
            string sinWhiteSpaceChars = comment.Replace('\n', ' ');
            sinWhiteSpaceChars = sinWhiteSpaceChars.Replace('\r', ' ');
            sinWhiteSpaceChars = sinWhiteSpaceChars.Replace('\t', ' ');
            sinWhiteSpaceChars = sinWhiteSpaceChars.Trim();

            // Null or whitespace-only input has already returned empty. Longer text is cut to 500
            // characters plus "...", so a preview is at most 503 characters long.
            if (sinWhiteSpaceChars.Length <= MAX_COMMENT_LENGTH)
                return sinWhiteSpaceChars;

            return sinWhiteSpaceChars.Substring(0, MAX_COMMENT_LENGTH) + "...";
        }

        const int MAX_COMMENT_LENGTH = 500;
    }
}

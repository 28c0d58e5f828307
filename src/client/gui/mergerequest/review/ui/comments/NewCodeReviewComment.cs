/*
 * Creates unsaved placeholder comments, each carrying the id -1. Create and Reply run the
 * placeholder through CodeReviewCommentsIndentation.Build, so it comes back ready to display
 * alongside existing comments. The other factories return a bare comment for timeline,
 * conversation or reply use. Every path ends in the private CreateNewComment, which sets the id,
 * empty text, the current UTC time and an unapplied changeset.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class NewCodeReviewComment
    {
        /// <summary>
        /// Sentinel id for an unsaved comment; other code also compares parent ids, applied
        /// changeset ids and selections against it.
        /// </summary>
        public const long ID = -1;

        public static List<CodeReviewCommentIndented> Create(
            long reviewId, long revisionId, long changesetId,
            int line, SEID currentSEID)
        {
            List<CodeReviewCommentInfo> comments = new List<CodeReviewCommentInfo>();

            comments.Add(CreateNewComment(
                reviewId, revisionId, changesetId, NewCodeReviewComment.ID,
                CodeReviewCommentType.Comment, line.ToString(), currentSEID));

            return CodeReviewCommentsIndentation.Build(comments);
        }

        public static List<CodeReviewCommentIndented> Reply(
            long reviewId, long revisionId, long changesetId, long parentId,
            CodeReviewCommentType type, int line, SEID currentSEID,
            List<CodeReviewCommentInfo> comments)
        {
            // Copies the list so the caller's list is not changed; Build then places the new reply
            // under its parent.
            List<CodeReviewCommentInfo> newComments =
                new List<CodeReviewCommentInfo>(comments);

            newComments.Add(CreateNewComment(
                reviewId, revisionId, changesetId, parentId, type, line.ToString(),
                currentSEID));

            return CodeReviewCommentsIndentation.Build(newComments);
        }

        public static CodeReviewCommentInfo CreateTimelineComment(string comment)
        {
            // Timeline and conversation comments are not tied to a revision, changeset or line, so
            // all those fields hold -1.
            return CreateNewComment(CodeReviewCommentType.StatusChange, comment);
        }

        public static CodeReviewCommentInfo CreateConversationComment(string comment)
        {
            return CreateNewComment(CodeReviewCommentType.Conversation, comment);
        }

        public static CodeReviewCommentInfo CreateNewReplyComment(
            string comment,
            CodeReviewCommentInfo parentComment)
        {
            // The reply takes its revision, changeset and location from its parent, while the
            // review id stays -1 and the owner is a newly constructed SEID.
            CodeReviewCommentInfo codeReviewComment = CreateNewComment(
                NewCodeReviewComment.ID,
                parentComment.RevisionId, parentComment.ChangesetId,
                parentComment.Id,
                CodeReviewCommentType.Comment,
                parentComment.LocationSpec,
                new SEID());

            codeReviewComment.Comment = comment;
            return codeReviewComment;
        }

        public static CodeReviewCommentInfo CreateNewComment(
            CodeReviewCommentType type, string comment)
        {
            // The location spec is "-1" as text, and the owner is a newly constructed SEID.
            CodeReviewCommentInfo codeReviewComment = CreateNewComment(
                NewCodeReviewComment.ID,
                NewCodeReviewComment.ID, NewCodeReviewComment.ID, NewCodeReviewComment.ID,
                type,
                NewCodeReviewComment.ID.ToString(),
                new SEID());

            codeReviewComment.Comment = comment;
            return codeReviewComment;
        }

        static CodeReviewCommentInfo CreateNewComment(
            long reviewId, long revisionId, long changesetId, long parentId,
            CodeReviewCommentType type, string locationSpec,
            SEID currentSEID)
        {
            CodeReviewCommentInfo codeReviewComment = new CodeReviewCommentInfo();
            codeReviewComment.ReviewId = reviewId;
            // RevisionId is an int, so the long argument is narrowed.
            codeReviewComment.RevisionId = (int)revisionId;
            // The id is always the placeholder, whatever reviewId or parentId were passed.
            codeReviewComment.Id = NewCodeReviewComment.ID;
            codeReviewComment.ParentCommentId = parentId;
            codeReviewComment.Type = type;
            codeReviewComment.Comment = string.Empty;
            codeReviewComment.UtcTimeStamp = DateTime.UtcNow;
            codeReviewComment.Owner = currentSEID;
            codeReviewComment.LocationSpec = locationSpec;
            codeReviewComment.ChangesetId = changesetId;
            // Marks the change as not yet applied, which IsPendingChange relies on.
            codeReviewComment.AppliedInChangesetId = NewCodeReviewComment.ID;
            return codeReviewComment;
        }
    }
}

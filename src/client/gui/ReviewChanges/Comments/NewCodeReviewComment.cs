/*
 * Creates unsaved code review comments in memory, each with ID (-1) as its own id and as
 * AppliedInChangesetId. Create and Reply return a line's whole thread, already indented, with the
 * new comment included; the other public methods return one comment. Status, description,
 * review-request and conversation entries use -1 for review, revision, changeset and parent and
 * "-1" as location spec, so they have no line and count as root comments.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class NewCodeReviewComment
    {
        /// <summary>
        /// The same sentinel marks an unsaved comment's id, a missing parent and a change request
        /// not yet applied.
        /// </summary>
        public const long ID = -1;

        public static List<CodeReviewCommentIndented> Create(
            long reviewId, long revisionId, long changesetId, int line, SEID currentSEID)
        {
            return CodeReviewCommentsIndentation.Build(
                new List<CodeReviewCommentInfo>
                {
                    CreateNewComment(reviewId, revisionId, changesetId, ID, CodeReviewCommentType.Comment, line.ToString(), currentSEID)
                });
        }

        public static List<CodeReviewCommentIndented> Reply(
            long reviewId, long revisionId, long changesetId, 
            long parentId, CodeReviewCommentType type, int line, 
            SEID currentSEID, List<CodeReviewCommentInfo> comments)
        {
            // The existing comments are copied into a new list, leaving the caller's list
            // unchanged, and the reply is appended before indenting.
            return CodeReviewCommentsIndentation.Build(new List<CodeReviewCommentInfo>(comments)
            {
                CreateNewComment(reviewId, revisionId, changesetId, parentId, type, line.ToString(), currentSEID)
            });
        }

        public static CodeReviewCommentInfo CreateNewStatusComment(
            CodeReviewStatus status, string comment)
        {
            return CreateNewComment(
                CodeReviewCommentType.StatusChange,
                TimelineCommentSpec.BuildStatusComment(status, comment));
        }

        public static CodeReviewCommentInfo CreateNewDescriptionComment(string comment)
        {
            return CreateNewComment(
                CodeReviewCommentType.StatusChange, comment);
        }

        public static CodeReviewCommentInfo CreateRequestedReviewFromComment(SEID seid)
        {
            return CreateNewComment(
                CodeReviewCommentType.StatusChange,
                TimelineCommentSpec.BuildRequestedReviewFromComment(seid.Data));
        }

        public static CodeReviewCommentInfo CreateNewConversationComment(string comment)
        {
            return CreateNewComment(
                CodeReviewCommentType.Conversation,
                comment);
        }

        public static CodeReviewCommentInfo CreateNewReplyComment(string comment, CodeReviewCommentInfo parentComment)
        {
            // Revision, changeset, location spec and parent id come from parentComment, while the
            // review id stays -1 and the owner is a default SEID. The text is set afterwards
            // because the factory starts every comment empty.
            CodeReviewCommentInfo result = CreateNewComment(
                ID,
                parentComment.RevisionId,
                parentComment.ChangesetId,
                parentComment.Id,
                CodeReviewCommentType.Comment,
                parentComment.LocationSpec,
                new SEID());

            result.Comment = comment;
            return result;
        }

        static CodeReviewCommentInfo CreateNewComment(
            CodeReviewCommentType type, string comment)
        {
            CodeReviewCommentInfo result = CreateNewComment(
                ID, ID, ID, ID, type, ID.ToString(), new SEID());

            result.Comment = comment;
            return result;
        }

        static CodeReviewCommentInfo CreateNewComment(
            long reviewId, long revisionId, long changesetId,
            long parentId, CodeReviewCommentType type, string locationSpec,
            SEID currentSEID)
        {
            // The id is always ID whatever the arguments. revisionId is stored through an int
            // cast, and the timestamp is the current UTC time.
            CodeReviewCommentInfo result = new CodeReviewCommentInfo
            {
                ReviewId = reviewId,
                RevisionId = (int)(revisionId)
            };

            result.Id = ID;
            result.ParentCommentId = parentId;
            result.Type = type;
            result.Comment = string.Empty;
            result.UtcTimeStamp = DateTime.UtcNow;
            result.Owner = currentSEID;
            result.LocationSpec = locationSpec;
            result.ChangesetId = changesetId;
            result.AppliedInChangesetId = NewCodeReviewComment.ID;

            return result;
        }
    }
}

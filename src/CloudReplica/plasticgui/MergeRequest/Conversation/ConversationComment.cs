/*
 * Holds one entry of a review conversation: the raw CodeReviewCommentInfo, its classified Type,
 * the resolved users and branch names, and its replies. The Type drives what can be shown and
 * changed. GetText decodes timeline text for description and review-status entries and hides it
 * for other meta entries. SetText re-encodes edits through TimelineCommentSpec, and CanBeEdited
 * and CanBeDeleted gate those actions. SetText changes Info.Comment in place, so the change is
 * seen through every reference to that Info object.
 */
using System.Collections.Generic;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    public class ConversationComment
    {
        /// <summary>
        /// Members before Change are timeline meta events decoded from status-change comments; the
        /// rest mirror plain comment kinds. Values count up from Description = 0 in declaration
        /// order, so inserting a member renumbers all later ones.
        /// </summary>
        public enum Type
        {
            // meta
            Description = 0,
            RenamedTitle,
            RequestedReviewFrom,
            ReRequestedReviewFrom,
            RemovedRequestedReviewFrom,
            UnderReview,
            ReworkRequired,
            Reviewed,
            MergeRequestStatusDraftToOpen,
            MergeRequestStatusDraftToClosed,
            MergeRequestStatusOpenToDraft,
            MergeRequestStatusOpenToClosed,
            MergeRequestStatusOpenToMerged,
            MergeRequestStatusClosedToOpen,
            MergeRequestStatusMergedToOpen,
            HiddenMergeRequestBranch,
            UnhiddenMergeRequestBranch,
            ChangedMergeRequestDestination,

            // others
            Change,
            Comment,
            Question,
            Discarded,
            Conversation,
            Other
        }

        public readonly CodeReviewCommentInfo Info;
        public readonly Type CommentType;
        public readonly SecurityMember Owner;
        /// <summary>
        /// Null unless CommentType is one of the three review-request types.
        /// </summary>
        public readonly List<SecurityMember> RequestedFrom;
        /// <summary>
        /// Set only for hidden, unhidden and changed-destination branch events; the previous name
        /// is set only for a changed destination.
        /// </summary>
        public readonly string DestinationBranchName;
        public readonly string PreviousDestinationBranchName;

        /// <summary>
        /// Never null; starts empty and is filled by BuildConversationComments.FromList.
        /// </summary>
        public readonly List<ConversationComment> Replies;

        /// <summary>
        /// Null until SetItemPath runs; an empty string when a path was looked up but not found.
        /// </summary>
        public string ItemPath;

        public ConversationComment(
            CodeReviewCommentInfo info,
            Type commentType,
            SecurityMember owner,
            List<SecurityMember> requestedFrom = null,
            string destinationBranchName = null,
            string previousDestinationBranchName = null)
        {
            Info = info;
            CommentType = commentType;
            Owner = owner;
            RequestedFrom = requestedFrom;
            DestinationBranchName = destinationBranchName;
            PreviousDestinationBranchName = previousDestinationBranchName;

            Replies = new List<ConversationComment>();
        }

        internal void SetItemPath(string itemPath)
        {
            ItemPath = itemPath;
        }

        /// <summary>
        /// Description and the three review-status types store user text inside timeline encoding,
        /// so that text is extracted. The other meta types have no free text and return an empty
        /// string. Plain kinds, including Other, return the stored comment as it is.
        /// </summary>
        public string GetText()
        {
            switch (CommentType)
            {
                case Type.Description:
                    return TimelineCommentSpec.GetDescriptionData(Info.Comment);
                case Type.ReworkRequired:
                    return TimelineCommentSpec.GetReviewStatusReworkRequiredData(Info.Comment);
                case Type.UnderReview:
                    return TimelineCommentSpec.GetReviewStatusUnderReviewData(Info.Comment);
                case Type.Reviewed:
                    return TimelineCommentSpec.GetReviewStatusReviewedData(Info.Comment);
                case Type.RenamedTitle:
                case Type.RequestedReviewFrom:
                case Type.ReRequestedReviewFrom:
                case Type.RemovedRequestedReviewFrom:
                case Type.MergeRequestStatusDraftToOpen:
                case Type.MergeRequestStatusDraftToClosed:
                case Type.MergeRequestStatusOpenToDraft:
                case Type.MergeRequestStatusOpenToClosed:
                case Type.MergeRequestStatusOpenToMerged:
                case Type.MergeRequestStatusClosedToOpen:
                case Type.MergeRequestStatusMergedToOpen:
                case Type.HiddenMergeRequestBranch:
                case Type.UnhiddenMergeRequestBranch:
                case Type.ChangedMergeRequestDestination:
                    return string.Empty;
                default:
                    return Info.Comment;
            }
        }

        /// <summary>
        /// Parses the stored comment text through TimelineCommentSpec; the bool reports whether the
        /// expected data was found.
        /// </summary>
        public bool TryGetRenamedTitleData(out string oldTitle, out string newTitle)
        {
            return TimelineCommentSpec.TryGetRenamedTitleCommentData(
                Info.Comment, out oldTitle, out newTitle);
        }

        public bool TryGetMergeChangesetId(out long mergeChangesetId)
        {
            return TimelineCommentSpec.TryGetMergeRequestMergeChangesetIdData(
                Info.Comment, out mergeChangesetId);
        }

        /// <summary>
        /// Ignores the call for types that cannot be edited. Description and review-status edits
        /// are rebuilt through TimelineCommentSpec, the review-status ones with their matching
        /// CodeReviewStatus, instead of storing the bare text. Other editable kinds store the text
        /// unchanged.
        /// </summary>
        public void SetText(string text)
        {
            if (!CanBeEdited())
                return;

            switch (CommentType)
            {
                case Type.Description:
                    Info.Comment = TimelineCommentSpec.BuildDescriptionComment(text);
                    break;
                case Type.ReworkRequired:
                    Info.Comment = TimelineCommentSpec.BuildStatusComment(
                        CodeReviewStatus.ReworkRequired, text);
                    break;
                case Type.UnderReview:
                    Info.Comment = TimelineCommentSpec.BuildStatusComment(
                        CodeReviewStatus.UnderReview, text);
                    break;
                case Type.Reviewed:
                    Info.Comment = TimelineCommentSpec.BuildStatusComment(
                        CodeReviewStatus.Reviewed, text);
                    break;
                default:
                    Info.Comment = text;
                    break;
            }
        }

        /// <summary>
        /// Editable types are Description, the three review-status types and every plain kind;
        /// every other meta event is fixed.
        /// </summary>
        public bool CanBeEdited()
        {
            switch (CommentType)
            {
                case Type.RenamedTitle:
                case Type.RequestedReviewFrom:
                case Type.ReRequestedReviewFrom:
                case Type.RemovedRequestedReviewFrom:
                case Type.MergeRequestStatusDraftToOpen:
                case Type.MergeRequestStatusDraftToClosed:
                case Type.MergeRequestStatusOpenToDraft:
                case Type.MergeRequestStatusOpenToClosed:
                case Type.MergeRequestStatusOpenToMerged:
                case Type.MergeRequestStatusClosedToOpen:
                case Type.MergeRequestStatusMergedToOpen:
                case Type.HiddenMergeRequestBranch:
                case Type.UnhiddenMergeRequestBranch:
                case Type.ChangedMergeRequestDestination:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Only the plain kinds (Change, Comment, Question, Discarded, Conversation, Other) can be
        /// deleted. No meta event can be deleted, including an editable Description or review
        /// status.
        /// </summary>
        public bool CanBeDeleted()
        {
            switch (CommentType)
            {
                case Type.Description:
                case Type.RenamedTitle:
                case Type.RequestedReviewFrom:
                case Type.ReRequestedReviewFrom:
                case Type.RemovedRequestedReviewFrom:
                case Type.UnderReview:
                case Type.ReworkRequired:
                case Type.Reviewed:
                case Type.MergeRequestStatusDraftToOpen:
                case Type.MergeRequestStatusDraftToClosed:
                case Type.MergeRequestStatusOpenToDraft:
                case Type.MergeRequestStatusOpenToClosed:
                case Type.MergeRequestStatusOpenToMerged:
                case Type.MergeRequestStatusClosedToOpen:
                case Type.MergeRequestStatusMergedToOpen:
                case Type.HiddenMergeRequestBranch:
                case Type.UnhiddenMergeRequestBranch:
                case Type.ChangedMergeRequestDestination:
                    return false;
                default:
                    return true;
            }
        }
    }
}

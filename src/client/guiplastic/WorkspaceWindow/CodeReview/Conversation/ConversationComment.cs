/*
 * Wraps one code review comment with a display category, its owner and its replies. It also
 * converts between the stored comment text and the text shown to the user; for description and
 * status entries the stored text starts with a bracketed marker. GetText strips the marker that
 * matches CommentType and SetText puts it back, so a round trip keeps the category. The
 * requested-reviewer identifier lives inside the stored text and is read and rebuilt through
 * TimelineCommentSpec.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.Conversation
{
    public class ConversationComment
    {
        /// <summary>
        /// BuildConversationComments.GetType picks the first five categories from
        /// TimelineCommentSpec checks on the text. It picks Conversation, Discarded, Change,
        /// Comment and Question from the stored comment type, and Other when nothing matches.
        /// </summary>
        public enum Type
        {
            Description,
            StatusReworkRequired,
            StatusUnderReview,
            StatusReviewed,
            StatusRequestedReviewFrom,
            Conversation,
            Discarded,
            Change,
            Comment,
            Question,
            Other
        }

        public readonly CodeReviewCommentInfo Info;
        public readonly Type CommentType;
        public readonly SecurityMember Owner;
        /// <summary>
        /// Set after construction by BuildConversationComments.FromCommentInfo, and only for
        /// StatusRequestedReviewFrom comments.
        /// </summary>
        public SecurityMember RequestedReviewFrom;
        public string ItemPath;

        public List<ConversationComment> Replies = new List<ConversationComment>();

        public ConversationComment(CodeReviewCommentInfo info, Type commentType, SecurityMember owner)
        {
            Info = info;
            CommentType = commentType;
            Owner = owner;
        }

        internal void SetItemPath(string itemPath)
        {
            ItemPath = itemPath;
        }

        public string GetText()
        {
            // The visible text is whatever follows the marker; for example "[status-reviewed]Looks
            // good" yields "Looks good".
            switch (CommentType)
            {
                case Type.Description:
                    return Info.Comment.Substring("[description]".Length);
                case Type.StatusReworkRequired:
                    return Info.Comment.Substring("[status-rework-required]".Length);
                case Type.StatusUnderReview:
                    return Info.Comment.Substring("[status-under-review]".Length);
                case Type.StatusReviewed:
                    return Info.Comment.Substring("[status-reviewed]".Length);
                case Type.StatusRequestedReviewFrom:
                    // The requested-reviewer marker has variable content, so the text is cut after
                    // the first "]". With no "]", IndexOf gives -1 and the whole comment is
                    // returned.
                    int indexComma = Info.Comment.IndexOf("]", System.StringComparison.Ordinal);
                    return Info.Comment.Substring(indexComma + 1);
                default:
                    return Info.Comment;
            }
        }

        public string GetRequestedReviewFrom()
        {
            return TimelineCommentSpec.GetRequestedReviewFromSeidData(
                Info.Comment);
        }

        public void SetText(string text)
        {
            switch (CommentType)
            {
                case Type.Description:
                    Info.Comment = "[description]" + text;
                    break;
                case Type.StatusReworkRequired:
                    Info.Comment = "[status-rework-required]" + text;
                    break;
                case Type.StatusUnderReview:
                    Info.Comment = "[status-under-review]" + text;
                    break;
                case Type.StatusReviewed:
                    Info.Comment = "[status-reviewed]" + text;
                    break;
                case Type.StatusRequestedReviewFrom:
                    // GetRequestedReviewFrom reads the identifier from the old Info.Comment before
                    // the assignment replaces it, so the requested reviewer survives the edit.
                    Info.Comment =
                        TimelineCommentSpec.BuildRequestedReviewFromComment(
                            GetRequestedReviewFrom()) + text;
                    break;
                default:
                    Info.Comment = text;
                    break;
            }
        }
    }
}

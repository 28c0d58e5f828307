/*
 * Builds the conversation thread for a code review from the server's flat comment list. Each
 * CodeReviewCommentInfo becomes a ConversationComment with a category and a resolved owner name.
 * Replies are then nested under their parents. When diffs are already calculated, top-level
 * comments get the path of their item. Finally the thread is sorted newest first, with replies
 * oldest first. Item paths come from matching each comment's revision, through its item id,
 * against the diffs of the reviewed changeset or branch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Commands;
using Codice.CM.Common;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.CodeReview.Conversation
{
    internal partial class BuildConversationComments
    {
        internal static List<ConversationComment> FromList(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            IList comments,
            IGetDifferences getDifferences)
        {
            List<ConversationComment> result = new List<ConversationComment>();

            // Null or empty input returns an empty list without touching the diff provider.
            if (comments == null || comments.Count == 0)
                return result;

            foreach (CodeReviewCommentInfo comment in comments)
            {
                ConversationComment conversationComment = FromCommentInfo(repSpec, comment);
                result.Add(conversationComment);
            }

            // The lookup is built before any removal, so every comment, replies included, can be
            // found as a parent. ToDictionary throws if two comments share an Id.
            Dictionary<long, ConversationComment> dicComments = result.ToDictionary(c => c.Info.Id);
            // Walking backwards keeps lower indices valid while items are removed. Each comment
            // whose parent id is not -1 leaves the top level; it is attached to its parent when
            // the parent is in the list and otherwise dropped. For example, ids 1, 2 (parent 1)
            // and 3 (parent 2) leave only 1 at the top, with 2 in its Replies and 3 in the Replies
            // of 2.
            for (int i = result.Count - 1; i >= 0; --i)
            {
                ConversationComment conversationComment = result[i];

                long parentId = conversationComment.Info.ParentCommentId;
                if (parentId == -1)
                    continue;

                ConversationComment parent;
                if (dicComments.TryGetValue(parentId, out parent))
                    parent.Replies.Add(conversationComment);
                result.RemoveAt(i);
            }

            // Paths are filled only for top-level comments, and only when the provider reports the
            // diffs calculated.
            if (getDifferences.AreCalculated(repObject))
                FillItemPaths(repSpec, repObject, result, getDifferences);

            // Top-level comments are ordered newest first, because y is compared to x by UTC
            // timestamp.
            result.Sort(delegate(ConversationComment x, ConversationComment y)
            {
                return y.Info.UtcTimeStamp.CompareTo(x.Info.UtcTimeStamp);
            });

            foreach (ConversationComment comment in result)
            {
                // Replies of each top-level comment are ordered oldest first; deeper reply lists
                // keep their input order.
                comment.Replies.Sort(delegate(ConversationComment x, ConversationComment y)
                {
                    return x.Info.UtcTimeStamp.CompareTo(y.Info.UtcTimeStamp);
                });
            }

            return result;
        }

        internal static ConversationComment FromCommentInfo(
            RepositorySpec repSpec, CodeReviewCommentInfo comment)
        {
            ConversationComment result = new ConversationComment(
                comment,
                GetType(comment),
                GetOwner(repSpec.Server, comment.Owner));

            // For requested-review comments, the identifier stored in the text is wrapped in a
            // SEID and resolved to a name like the owner.
            if (result.CommentType == ConversationComment.Type.StatusRequestedReviewFrom)
            {
                result.RequestedReviewFrom = GetOwner(
                    repSpec.Server,
                    new SEID(result.GetRequestedReviewFrom(), false));
            }

            return result;
        }

        internal static void FillItemPaths(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            List<ConversationComment> comments,
            IGetDifferences getDifferences)
        {
            // Diffs and the revision-to-item map are each fetched once for the whole list, not
            // once per comment.
            List<ClientDiff> diffs = GetClientDiffs(repSpec, repObject, getDifferences);

            Dictionary<long, long> itemIdsByRevId = GetItemIdsByRevId(repSpec, comments);

            foreach (ConversationComment comment in comments)
            {
                comment.SetItemPath(GetItemPath(
                    comment.Info.RepId, comment.Info.RevisionId, diffs, itemIdsByRevId));
            }
        }

        /// <summary>
        /// Order matters. Conversation and Discarded types win over any text marker. The text
        /// markers win over the RequestChange, Comment and Question types, so a Comment whose text
        /// TimelineCommentSpec sees as a description is classed Description. Anything unmatched is
        /// Other.
        /// </summary>
        static ConversationComment.Type GetType(CodeReviewCommentInfo comment)
        {
            if (comment.Type == CodeReviewCommentType.Conversation)
                return ConversationComment.Type.Conversation;

            if (comment.Type == CodeReviewCommentType.Discarded)
                return ConversationComment.Type.Discarded;

            if (TimelineCommentSpec.IsDescription(comment.Comment))
                return ConversationComment.Type.Description;

            if (TimelineCommentSpec.IsReviewStatusReworkRequired(comment.Comment))
                return ConversationComment.Type.StatusReworkRequired;

            if (TimelineCommentSpec.IsReviewStatusUnderReview(comment.Comment))
                return ConversationComment.Type.StatusUnderReview;

            if (TimelineCommentSpec.IsReviewStatusReviewed(comment.Comment))
                return ConversationComment.Type.StatusReviewed;

            if (TimelineCommentSpec.IsRequestedReviewFrom(comment.Comment))
                return ConversationComment.Type.StatusRequestedReviewFrom;

            if (comment.Type == CodeReviewCommentType.RequestChange)
                return ConversationComment.Type.Change;

            if (comment.Type == CodeReviewCommentType.Comment)
                return ConversationComment.Type.Comment;

            if (comment.Type == CodeReviewCommentType.Question)
                return ConversationComment.Type.Question;

            return ConversationComment.Type.Other;
        }

        static SecurityMember GetOwner(string server, SEID owner)
        {
            // Each call asks the server for the user name, so building a list makes one request
            // per comment owner.
            return new SecurityMember(Plastic.API.GetUserName(server, owner), owner.IsGroup);
        }

        static string GetItemPath(
            RepId repId,
            long revisionId,
            List<ClientDiff> diffs,
            Dictionary<long, long> itemIdsByRevId)
        {
            // -1 marks a comment not tied to a revision. Such comments, revisions the server did
            // not return, and items with no matching diff all get an empty path.
            if (revisionId == -1)
                return string.Empty;

            long itemId;
            if (!itemIdsByRevId.TryGetValue(revisionId, out itemId))
                return string.Empty;

            foreach (ClientDiff diff in diffs)
            {
                // A diff matches when Compare accepts either its RevInfo or its Base for the
                // comment's repository and item id; the path of the first matching diff is used.
                if (Compare(diff.Diff.RevInfo, repId, itemId) ||
                    Compare(diff.Diff.Base, repId, itemId))
                    return diff.Diff.Path;
            }

            return string.Empty;
        }

        static Dictionary<long, long> GetItemIdsByRevId(
            RepositorySpec repSpec, List<ConversationComment> comments)
        {
            Dictionary<long, long> itemIdsByRevId = new Dictionary<long, long>();

            // Only distinct revision ids are requested, in a single call.
            List<RevisionInfo> revisions =
                Plastic.API.GetRevisionsInfo(repSpec, GetDistinctRevisionIds(comments));

            foreach (RevisionInfo rev in revisions)
            {
                itemIdsByRevId.Add(rev.Id, rev.ItemId);
            }

            return itemIdsByRevId;
        }

        static List<long> GetDistinctRevisionIds(List<ConversationComment> comments)
        {
            List<long> revisionIds = new List<long>();

            foreach (ConversationComment comment in comments)
            {
                if (comment.Info.RevisionId == -1)
                    continue;

                revisionIds.Add(comment.Info.RevisionId);
            }

            return revisionIds.Distinct().ToList();
        }

        static List<ClientDiff> GetClientDiffs(
            RepositorySpec repSpec, RepObjectInfo repObject, IGetDifferences getDifferences)
        {
            // A changeset uses its own differences; any other object is cast to BranchInfo and
            // uses the branch differences.
            if (repObject is ChangesetInfo)
                return getDifferences.ForChangeset(repSpec, (ChangesetInfo)repObject);

            return getDifferences.ForBranch(repSpec, (BranchInfo)repObject);
        }
    }
}

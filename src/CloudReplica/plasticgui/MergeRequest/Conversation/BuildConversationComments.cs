/*
 * Turns the flat list of code review comments loaded for a review into a threaded, typed
 * conversation for display. FromList converts each raw comment with FromCommentInfo, which
 * classifies it with GetType and resolves users and branch names through Plastic.API and the
 * branch cache. It then nests replies under their parents and returns only top-level comments.
 * When the differences of the reviewed changeset or branch are already calculated, FillItemPaths
 * maps each top-level comment's revision to an item id in one API call and finds that item's path
 * in the diffs. Finally top-level comments are ordered newest first and their direct replies
 * oldest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.Commands;

using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.Topbar;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    internal partial class BuildConversationComments
    {
        /// <summary>
        /// Builds the conversation threads for one review object and returns a new list, never
        /// null. When differences are calculated, repObject must be a ChangesetInfo or a
        /// BranchInfo, because GetClientDiffs casts anything that is not a changeset to BranchInfo.
        /// </summary>
        internal static List<ConversationComment> FromList(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            IList comments,
            IGetDifferences getDifferences)
        {
            List<ConversationComment> result = new List<ConversationComment>();

            if (comments == null || comments.Count == 0)
                return result;

            // The foreach casts each element, so an entry that is not a CodeReviewCommentInfo
            // throws InvalidCastException.
            foreach (CodeReviewCommentInfo comment in comments)
            {
                ConversationComment conversationComment = FromCommentInfo(repSpec, comment);
                result.Add(conversationComment);
            }

            // Indexes every converted comment by id, replies included, so a parent is still found
            // after it has itself been moved under another comment. ToDictionary throws
            // ArgumentException if two comments share an id.
            Dictionary<long, ConversationComment> dict = result.ToDictionary(
                c => c.Info.Id, c => c);

            // Walks backwards so that RemoveAt only shifts entries already visited. Example: A (id
            // 1, parent -1), B (id 2, parent 1) and C (id 3, parent 9, not loaded) give this
            // trace: C is dropped, B is added to A.Replies and removed, and A stays, so the result
            // is [A] with one reply.
            for (int i = result.Count - 1; i >= 0; i--)
            {
                ConversationComment conversationComment = result[i];
                long parentCommentId = conversationComment.Info.ParentCommentId;

                if (parentCommentId == -1)
                    continue;

                ConversationComment parentComment;
                // A reply whose parent is not in the list is attached nowhere, but the RemoveAt
                // below still takes it out of the result, so it drops out of the conversation. A
                // reply to a reply is nested in that reply's own Replies.
                if (dict.TryGetValue(parentCommentId, out parentComment))
                {
                    parentComment.Replies.Add(conversationComment);
                }

                result.RemoveAt(i);
            }

            // Item paths are filled only for top-level comments and only when differences already
            // exist; otherwise ItemPath keeps its default of null.
            if (getDifferences.AreCalculated(repObject))
            {
                FillItemPaths(repSpec, repObject, result, getDifferences);
            }

            // Top-level comments are ordered newest first (y is compared with x) and replies
            // oldest first. Only the direct Replies of top-level comments are sorted. Deeper reply
            // lists keep the order the backward loop added them in, which is the reverse of the
            // input order.
            result.Sort((x, y) => y.Info.UtcTimeStamp.CompareTo(x.Info.UtcTimeStamp));
            foreach (ConversationComment comment in result)
                comment.Replies.Sort((x, y) => x.Info.UtcTimeStamp.CompareTo(y.Info.UtcTimeStamp));

            return result;
        }

        /// <summary>
        /// Converts one raw comment. The type decides whether requested reviewers and destination
        /// branch names are resolved. The owner's name is looked up through Plastic.API.GetUserName
        /// for each comment.
        /// </summary>
        internal static ConversationComment FromCommentInfo(
            RepositorySpec repSpec, CodeReviewCommentInfo comment)
        {
            ConversationComment.Type commentType = GetType(comment);

            string destinationBranchName;
            string previousDestinationBranchName;
            // Both names stay null unless the type is a hidden, unhidden or changed-destination
            // branch event and the comment text parses.
            GetDestinationBranchNamesIfNeeded(
                repSpec, comment.Comment, commentType, out destinationBranchName, out previousDestinationBranchName); ;

            return new ConversationComment(
                comment,
                commentType,
                GetUser(repSpec.Server, comment.Owner),
                GetRequestedFromIfNeeded(repSpec.Server, comment.Comment, commentType),
                destinationBranchName,
                previousDestinationBranchName);
        }

        /// <summary>
        /// Sets ItemPath on each comment in the given list without descending into Replies. The
        /// diffs are fetched once, and the revision ids are resolved to item ids with a single
        /// GetRevisionsInfo call before the lookup for each comment.
        /// </summary>
        internal static void FillItemPaths(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            List<ConversationComment> comments,
            IGetDifferences getDifferences)
        {
            List<ClientDiff> diffs = GetClientDiffs(repSpec, repObject, getDifferences);

            Dictionary<long, long> itemIdsByRevId = GetItemIdsByRevId(repSpec, comments);
            foreach (ConversationComment comment in comments)
            {
                comment.SetItemPath(GetItemPath(
                    comment.Info.RepId, comment.Info.RevisionId, diffs, itemIdsByRevId));
            }
        }

        /// <summary>
        /// Status-change comments carry encoded timeline text, so they are matched against these
        /// TimelineCommentSpec checks in order, and the first match wins. A status change that
        /// matches none of them falls through to the checks below.
        /// </summary>
        static ConversationComment.Type GetType(CodeReviewCommentInfo comment)
        {
            if (comment.Type == CodeReviewCommentType.StatusChange)
            {
                if (TimelineCommentSpec.IsDescription(comment.Comment))
                    return ConversationComment.Type.Description;

                if (TimelineCommentSpec.IsRenamedTitle(comment.Comment))
                    return ConversationComment.Type.RenamedTitle;

                if (TimelineCommentSpec.IsRequestedReviewFrom(comment.Comment))
                    return ConversationComment.Type.RequestedReviewFrom;

                if (TimelineCommentSpec.IsReRequestedReviewFrom(comment.Comment))
                    return ConversationComment.Type.ReRequestedReviewFrom;

                if (TimelineCommentSpec.IsRemovedRequestedReviewFrom(comment.Comment))
                    return ConversationComment.Type.RemovedRequestedReviewFrom;

                if (TimelineCommentSpec.IsReviewStatusUnderReview(comment.Comment))
                    return ConversationComment.Type.UnderReview;

                if (TimelineCommentSpec.IsReviewStatusReworkRequired(comment.Comment))
                    return ConversationComment.Type.ReworkRequired;

                if (TimelineCommentSpec.IsReviewStatusReviewed(comment.Comment))
                    return ConversationComment.Type.Reviewed;

                if (TimelineCommentSpec.IsMergeRequestStatusDraftToOpen(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusDraftToOpen;

                if (TimelineCommentSpec.IsMergeRequestStatusDraftToClosed(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusDraftToClosed;

                if (TimelineCommentSpec.IsMergeRequestStatusOpenToDraft(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusOpenToDraft;

                if (TimelineCommentSpec.IsMergeRequestStatusOpenToClosed(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusOpenToClosed;

                if (TimelineCommentSpec.IsMergeRequestStatusOpenToMerged(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusOpenToMerged;

                if (TimelineCommentSpec.IsMergeRequestStatusClosedToOpen(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusClosedToOpen;

                if (TimelineCommentSpec.IsMergeRequestStatusMergedToOpen(comment.Comment))
                    return ConversationComment.Type.MergeRequestStatusMergedToOpen;

                if (TimelineCommentSpec.IsHiddenMergeRequestBranch(comment.Comment))
                    return ConversationComment.Type.HiddenMergeRequestBranch;

                if (TimelineCommentSpec.IsUnhiddenMergeRequestBranch(comment.Comment))
                    return ConversationComment.Type.UnhiddenMergeRequestBranch;

                if (TimelineCommentSpec.IsChangedMergeRequestDestination(comment.Comment))
                    return ConversationComment.Type.ChangedMergeRequestDestination;
            }

            // Plain comments map one to one from their CodeReviewCommentType; any other stored
            // type becomes Other.
            if (comment.Type == CodeReviewCommentType.RequestChange)
                return ConversationComment.Type.Change;

            if (comment.Type == CodeReviewCommentType.Comment)
                return ConversationComment.Type.Comment;

            if (comment.Type == CodeReviewCommentType.Question)
                return ConversationComment.Type.Question;

            if (comment.Type == CodeReviewCommentType.Discarded)
                return ConversationComment.Type.Discarded;

            if (comment.Type == CodeReviewCommentType.Conversation)
                return ConversationComment.Type.Conversation;

            return ConversationComment.Type.Other;
        }

        /// <summary>
        /// Resolves the SEID to a display name on the given server and keeps the SEID's group flag.
        /// </summary>
        static SecurityMember GetUser(string server, SEID owner)
        {
            return new SecurityMember(Plastic.API.GetUserName(server, owner), owner.IsGroup);
        }

        /// <summary>
        /// Returns null, not an empty list, for types that carry no reviewer data, so
        /// ConversationComment.RequestedFrom is null for them. Each raw SEID string from the
        /// comment text is wrapped in a new SEID and resolved with GetUser.
        /// </summary>
        static List<SecurityMember> GetRequestedFromIfNeeded(
            string server, string comment, ConversationComment.Type type)
        {
            List<string> requestedFrom = GetRequestedFromSeidData(comment, type);

            if (requestedFrom == null)
                return null;

            List<SecurityMember> result = new List<SecurityMember>(requestedFrom.Count);
            foreach (string seidRaw in requestedFrom)
                result.Add(GetUser(server, new SEID(seidRaw, false)));

            return result;
        }

        /// <summary>
        /// Only the three review-request types carry SEID data. A request can name several
        /// reviewers, while a re-request or a removal names exactly one, which is wrapped in a
        /// one-element list.
        /// </summary>
        static List<string> GetRequestedFromSeidData(
            string comment, ConversationComment.Type type)
        {
            if (type == ConversationComment.Type.RequestedReviewFrom)
                return TimelineCommentSpec.GetRequestedReviewListFromSeidData(comment);

            if (type == ConversationComment.Type.ReRequestedReviewFrom)
                return new List<string> { TimelineCommentSpec.GetReRequestedReviewFromSeidData(comment) };

            if (type == ConversationComment.Type.RemovedRequestedReviewFrom)
                return new List<string> { TimelineCommentSpec.GetRemovedRequestedReviewFromSeidData(comment) };

            return null;
        }

        static void GetDestinationBranchNamesIfNeeded(
            RepositorySpec repSpec,
            string comment,
            ConversationComment.Type type,
            out string destinationBranchName,
            out string previousDestinationBranchName)
        {
            // Both outputs start as null, so every path through the method leaves them assigned,
            // and a failed parse leaves them null.
            destinationBranchName = null;
            previousDestinationBranchName = null;

            if (type == ConversationComment.Type.HiddenMergeRequestBranch)
            {
                long branchId;
                // Hide and unhide events carry one branch id, which is reported as the destination
                // name; the previous name stays null.
                if (TimelineCommentSpec.TryGetHiddenMergeRequestBranchIdData(comment, out branchId))
                    destinationBranchName = GetBranchName(repSpec, branchId);
            }
            else if (type == ConversationComment.Type.UnhiddenMergeRequestBranch)
            {
                long branchId;
                if (TimelineCommentSpec.TryGetUnhiddenMergeRequestBranchIdData(comment, out branchId))
                    destinationBranchName = GetBranchName(repSpec, branchId);
            }
            else if (type == ConversationComment.Type.ChangedMergeRequestDestination)
            {
                long previousBranchId;
                long branchId;
                // A destination change carries both the old and the new branch id; both names are
                // set only when parsing succeeds.
                if (TimelineCommentSpec.TryGetChangedMergeRequestDestinationData(
                        comment, out previousBranchId, out branchId))
                {
                    destinationBranchName = GetBranchName(repSpec, branchId);
                    previousDestinationBranchName = GetBranchName(repSpec, previousBranchId);
                }
            }
        }

        static string GetBranchName(RepositorySpec repSpec, long branchId)
        {
            return GetShorten.BranchNameFromString(
                BranchInfoCache.GetProtectedBranchName(repSpec, branchId));
        }

        /// <summary>
        /// Returns an empty string, never null, when the comment has no revision (-1), when
        /// GetRevisionsInfo did not return the revision, or when no diff matches. Otherwise it
        /// returns the path of the first diff in list order for which Compare accepts either its
        /// revision or its base against repId and itemId.
        /// </summary>
        static string GetItemPath(RepId repId, long revisionId, List<ClientDiff> diffs, Dictionary<long, long> itemIdsByRevId)
        {
            if (revisionId == -1)
                return string.Empty;

            long itemId;
            if (!itemIdsByRevId.TryGetValue(revisionId, out itemId))
                return string.Empty;

            foreach (ClientDiff diff in diffs)
            {
                if (Compare(diff.Diff.RevInfo, repId, itemId) || Compare(diff.Diff.Base, repId, itemId))
                    return diff.Diff.Path;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps revision id to item id for every revision the comments point at. Dictionary.Add
        /// throws on a repeated key; GetDistinctRevisionIds makes the requested ids distinct.
        /// </summary>
        static Dictionary<long, long> GetItemIdsByRevId(
            RepositorySpec repSpec, List<ConversationComment> comments)
        {
            Dictionary<long, long> result = new Dictionary<long, long>();

            List<RevisionInfo> revInfos = Plastic.API.GetRevisionsInfo(
                repSpec, GetDistinctRevisionIds(comments));

            foreach (RevisionInfo revInfo in revInfos)
            {
                result.Add(revInfo.Id, revInfo.ItemId);
            }
            return result;
        }

        /// <summary>
        /// Collects the revision ids to resolve, skipping -1 (no revision) and removing repeats.
        /// Example: revisions 5, -1, 5, 7 give [5, 7].
        /// </summary>
        static List<long> GetDistinctRevisionIds(List<ConversationComment> comments)
        {
            List<long> ids = new List<long>();
            foreach (ConversationComment comment in comments)
            {
                if (comment.Info.RevisionId == -1)
                    continue;

                ids.Add(comment.Info.RevisionId);
            }
            return ids.Distinct().ToList();
        }

        static List<ClientDiff> GetClientDiffs(
            RepositorySpec repSpec,
            RepObjectInfo repObject,
            IGetDifferences getDifferences)
        {
            // A changeset gets changeset diffs. Anything else is cast to BranchInfo, so an object
            // of another type throws InvalidCastException.
            ChangesetInfo changesetInfo = repObject as ChangesetInfo;

            if (changesetInfo != null)
            {
                return getDifferences.ForChangeset(repSpec, changesetInfo);
            }

            return getDifferences.ForBranch(repSpec, (BranchInfo)repObject);
        }
    }
}

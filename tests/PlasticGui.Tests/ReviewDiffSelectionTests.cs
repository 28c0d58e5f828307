/*
 * Tests which diff entry gets selected when a review comment is opened, both in code review and in
 * merge requests. The constructor checks in a.txt and then b.txt on /main and branches /main/task
 * from main's head. It then changes b.txt and a.txt in two separate changesets on the task branch
 * and opens a review of that branch. Each test places a comment on a file revision of one task
 * changeset. It then follows the selection code from that comment to the diff it picks. Repository
 * objects are read and written through mRepository; review calls go through Plastic.API.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Utils;
using PlasticGui.Diff;
using PlasticGui.WorkspaceWindow.CodeReview;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;
using Xunit;

using Navigate = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Navigate;
using IReviewShowDiffs = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type.IShowDiffs;
using ReviewShowDiffsData = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type.ShowDiffsData;
using MergeRequestShowDiffsData = PlasticGui.WorkspaceWindow.Diff.Type.ShowDiffsData;
using ReviewExploreChangesets = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type.ExploreChangesets;
using ReviewDiffsCalculator = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type.ShowChangesetDiffsDataCalculator;
using ReviewDiffSelection = PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type.CodeReviewDiffSelection;
using MergeRequestDiffsCalculator = PlasticGui.WorkspaceWindow.Diff.Type.ShowChangesetDiffsDataCalculator;
using MergeRequestDiffSelection = PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Type.CodeReviewDiffSelection;

namespace PlasticGui.Tests
{
    public class ReviewDiffSelectionTests : RepositoryTest
    {
        public ReviewDiffSelectionTests()
        {
            // mRepository is a property that looks the repository up again on every use.
            BranchInfo main = mRepository.GetBranch("/main");
            Checkin(main, "/a.txt", "one\n");
            Checkin(main, "/b.txt", "two\n");
            // Main is read again here, after the two checkins, so the task branch starts from
            // main's latest changeset.
            mTask = mRepository.CreateBranch("/main/task", mRepository.GetBranch("/main").Changeset,
                "", Environment.UserName);
            // Each task changeset touches a different file: the first changes b.txt, the second
            // a.txt, so a file tells which changeset its comment belongs to.
            mFirstOnTask = Checkin(mTask, "/b.txt", "TWO\n");
            mSecondOnTask = Checkin(mTask, "/a.txt", "ONE\n");
            // The review covers the whole task branch.
            mReview = Plastic.API.CreateReview(mRepSpec, BuildReviewInfo.FromBranch(mTask, mRepSpec.Server));
        }

        [Fact]
        public void GoingToACommentOfAChangesetInABranchReviewSelectsTheCommentedItemInThatChangesetsDiffs()
        {
            RevisionInfo commented = GetRevision(mSecondOnTask, "/a.txt");
            CodeReviewCommentInfo comment = CommentOn(commented, mSecondOnTask);
            CallRecorder branchPanel;
            // CallRecorder.Create gives an implementation of the interface and hands back the
            // recorder that CallsTo later reads. Here only the branch panel's calls are inspected.
            INavigate navigate = new Navigate(CallRecorder.Create<Navigate.ICodeReviewWindow>(out _),
                CallRecorder.Create<Navigate.IReviewBranchPanel>(out branchPanel), null, null, null,
                true, new CodeReviewState(), null);

            navigate.ToComment(comment.RepId, commented.ItemId, comment.RevisionId, comment.ChangesetId,
                comment.Id, 1);

            // The branch review must ask for exactly one tab: argument 0 is the commented
            // changeset's id and argument 1 the descriptor of the entry to select.
            object[] shownTab = Assert.Single(branchPanel.CallsTo("ShowChangesetByChangesetTab"));
            Assert.Equal(mSecondOnTask.ChangesetId, shownTab[0]);
            CallRecorder diffsPanel;
            // Feeds that descriptor into the changeset diff exploration, as the tab would, with
            // diffs computed by the Unix calculator.
            new ReviewExploreChangesets(mTask, mRepSpec, CallRecorder.Create<IReviewShowDiffs>(out diffsPanel))
                .GetChangesetDiffsSelectingItem(Plastic.API.GetChangesetInfoFromId(mRepSpec, comment.ChangesetId),
                    ReviewDiffsCalculator.BuildForUnix(new GetDifferences()),
                    (DiffViewEntryDescriptor)shownTab[1], new CancelToken());

            object[] shownDiffs = Assert.Single(diffsPanel.CallsTo("For"));
            // The recorded For call carries the diffs and the descriptor; matching them must land
            // on /a.txt, the file changed in the second task changeset.
            ClientDiff selected = ReviewDiffSelection.FindChangeToSelect(
                ((ReviewShowDiffsData)shownDiffs[0]).Diffs, (DiffViewEntryDescriptor)shownDiffs[1]);
            Assert.Equal("/a.txt", selected.Diff.Path);
        }

        [Fact]
        public void AMergeRequestSelectionOfAChangesetDiffIsNotFoundInTheWholeBranchDiffs()
        {
            RevisionInfo commented = GetRevision(mFirstOnTask, "/b.txt");
            CodeReviewCommentInfo comment = CommentOn(commented, mFirstOnTask);
            ChangesetInfo changeset = Plastic.API.GetChangesetInfoFromId(mRepSpec, comment.ChangesetId);
            // The descriptor spans from the changeset's parent to the changeset itself, which
            // describes the diff of that one changeset.
            DiffViewEntryDescriptor descriptor = new DiffViewEntryDescriptor
            {
                RepId = comment.RepId,
                ItemId = commented.ItemId,
                ChangesetId = changeset.ParentId,
                DstChangesetId = changeset.ChangesetId
            };

            MergeRequestShowDiffsData changesetDiffs = ((WorkspaceWindow.Diff.Type.ExploreChangesets.IShowDiffsDataCalculator)
                MergeRequestDiffsCalculator.BuildForUnix(new GetDifferences())).For(mRepSpec, changeset);

            Assert.Equal("/b.txt",
                MergeRequestDiffSelection.FindChangeToSelect(changesetDiffs.Diffs, descriptor).Diff.Path);
            List<ClientDiff> branchDiffs = Plastic.API.GetBranchDifferences(mRepSpec, mTask);
            // The branch diffs do hold the commented item, yet no match is found, so the item id
            // alone is not enough for FindChangeToSelect.
            Assert.Contains(branchDiffs, diff => diff.ItemId == commented.ItemId);
            Assert.Null(MergeRequestDiffSelection.FindChangeToSelect(branchDiffs, descriptor));
        }

        /// <summary>
        /// Builds a comment on the revision and changeset, stores it in the review and reads it
        /// back by the returned id, so callers get the stored comment with its Id.
        /// </summary>
        CodeReviewCommentInfo CommentOn(RevisionInfo revision, ChangesetInfo changeset)
        {
            CodeReviewCommentInfo comment = NewCodeReviewComment.Create(mReview.Id, revision.Id,
                changeset.ChangesetId, 1, new SEID(Environment.UserName))[0].Comment;
            comment.Comment = "Why this change?";
            long commentId = Plastic.API.CreateComment(mRepSpec, mReview.Id, comment);
            return Plastic.API.GetReviewComment(mRepSpec, mReview.Id, commentId);
        }

        /// <summary>
        /// Looks the path up in the tree of the given changeset; a path missing from that tree
        /// makes the dictionary lookup throw.
        /// </summary>
        RevisionInfo GetRevision(ChangesetInfo changeset, string path)
        {
            return mRepository.GetTree(changeset.ChangesetId).GetRevisionsByPath()[path];
        }

        /// <summary>
        /// Reads the tree at the branch's current head and checks in new content for one path on
        /// top of it, returning the new changeset. The branch is looked up again by name, so a
        /// stale BranchInfo still checks in on the latest head.
        /// </summary>
        ChangesetInfo Checkin(BranchInfo branch, string path, string content)
        {
            Dictionary<string, RevisionInfo> tree = mRepository.GetTree(
                mRepository.GetBranch(branch.Name).Changeset).GetRevisionsByPath();
            return mRepository.Checkin(branch, "change " + path, Environment.UserName, tree,
                new Dictionary<string, byte[]> { { "/", null }, { path, Encoding.UTF8.GetBytes(content) } });
        }

        RepositoryData mRepository => RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name);

        readonly BranchInfo mTask;
        readonly ChangesetInfo mFirstOnTask;
        readonly ChangesetInfo mSecondOnTask;
        readonly ReviewInfo mReview;
    }
}

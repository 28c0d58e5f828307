/*
 * Drives BranchOperations against the repository and workspace from RepositoryTest. The
 * constructor resets the GUI config file to its defaults. It builds the operations with recorders
 * for the merge launcher and the query view, Fake instances for the other interfaces and null for
 * the rest. The tests cover creating a branch that opens an issue tracker task and switches to it,
 * and renaming it. They also cover the hide confirmation with "don't ask again", refusing to
 * delete a branch that has changesets, and how merges and reviews are routed.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.IssueTracker;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.CodeReview;
using PlasticGui.WorkspaceWindow.IssueTrackers;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    public class BranchOperationsTests : RepositoryTest
    {
        public BranchOperationsTests()
        {
            // Starting from the default config means AskForConfirmationToHideBranch begins
            // enabled, which the hiding test then turns off.
            PlasticGuiConfig.InitAndSetConfigFileForTesting(
                PlasticGuiConfigData.GetDefaultPlasticGuiConfigData(), PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
            mMain = Plastic.API.GetMainBranch(mRepSpec);
            mOperations = new BranchOperations(
                mWkInfo, Fake<IWorkspaceWindow>.Create(),
                CallRecorder.Create<IMergeViewLauncher>(out mLauncher),
                CallRecorder.Create<IQueryRefreshableView>(out mView), ViewType.BranchesView,
                Fake<IProgressControls>.Create(), Fake<IUpdateReport>.Create(), Fake<IApplyShelveReport>.Create(),
                Fake<SwitchController.IContinueWithPendingChangesQuestionerBuilder>.Create(),
                null, null, null, null, null, null);
        }

        [Fact]
        public void BranchCreatedFromAChangesetOpensItsTaskIsSwitchedToAndRenamed()
        {
            CallRecorder tracker;
            BranchCreationData data = new BranchCreationData(
                mRepSpec, mMain, mMain.Changeset, " fix ", "the fix",
                new TaskToMarkAsOpenData(CallRecorder.Create<IPlasticIssueTrackerExtension>(out tracker), "42", "me"),
                true);
            data.Result = true;

            mOperations.CreateBranch(data, null, null);

            BranchInfo fix = Plastic.API.GetWorkingBranch(mWkInfo);
            Assert.Equal("/main/fix", fix.Name);
            // The view's first RefreshAndSelect call receives the new branch.
            Assert.Equal(fix.Name, ((BranchInfo)mView.CallsTo("RefreshAndSelect")[0][0]).Name);
            // The tracker is asked once to mark task "42" open for "me".
            Assert.Equal(new object[] { "42", "me" }, tracker.CallsTo("MarkTaskAsOpen")[0]);

            BranchRenameData rename = new BranchRenameData(mRepSpec, fix, "fix2");
            rename.Result = true;
            mOperations.RenameBranch(rename);

            // Renaming the working branch is seen through the workspace, and the view gets a
            // second RefreshAndSelect.
            Assert.Equal("/main/fix2", Plastic.API.GetWorkingBranch(mWkInfo).Name);
            Assert.Equal("/main/fix2", ((BranchInfo)mView.CallsTo("RefreshAndSelect")[1][0]).Name);
        }

        [Fact]
        public void HidingAsksUntilDontAskAgainIsChecked()
        {
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, mMain, "task", string.Empty);
            List<RepositorySpec> repositories = new List<RepositorySpec> { mRepSpec };
            // Button1 with the checkbox ticked answers Yes and "don't ask again".
            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Button1;
            mGuiMessage.CheckBoxAnswer = true;

            // HideBranch returns true once the branch is hidden.
            Assert.True(mOperations.HideBranch(repositories, new List<BranchInfo> { task }));
            Assert.Single(HiddenBranches());

            mOperations.UnhideBranch(repositories, new List<BranchInfo> { task });
            Assert.Empty(HiddenBranches());

            // Even with No as the answer the branch is hidden. No new question is asked: the
            // single recorded one is from the first hide, and the config flag is now false.
            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Negative;
            Assert.True(mOperations.HideBranch(repositories, new List<BranchInfo> { task }));
            Assert.Single(mGuiMessage.Questions);
            Assert.False(PlasticGuiConfig.Get().Configuration.AskForConfirmationToHideBranch);
        }

        [Fact]
        public void BranchWithChangesetsIsNotDeletedButOfferedToHide()
        {
            BranchInfo empty = Plastic.API.CreateChildBranch(mRepSpec, mMain, "empty", string.Empty);
            // One repository entry per branch in the list below.
            List<RepositorySpec> repositories = new List<RepositorySpec> { mRepSpec, mRepSpec };
            // No declines the offer to hide the branch that cannot be deleted.
            mGuiMessage.Answer = GuiMessage.GuiMessageResponseButton.Negative;

            mOperations.DeleteBranch(repositories, new List<BranchInfo> { empty, mMain }, new DeleteBranchOptions());

            // Only /main, which has changesets, gets a question; the empty branch is deleted
            // without one.
            string question = Assert.Single(mGuiMessage.Questions);
            Assert.Contains("/main", question);
            Assert.DoesNotContain("/main/empty", question);
            // The repository on the server no longer has the empty branch.
            Assert.Null(Codice.CM.Server.RepositoryServer.Get().GetRepository(mRepSpec.Server, mRepSpec.Name)
                .FindBranch("/main/empty"));
            Assert.NotNull(Plastic.API.GetMainBranch(mRepSpec));
            // Nothing is hidden, because the offer was declined.
            Assert.Empty(HiddenBranches());
        }

        [Fact]
        public void MergesGoToTheMergeViewAndAReviewOpensItsWindow()
        {
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, mMain, "task", string.Empty);
            CallRecorder reviewWindow;

            mOperations.MergeBranch(mRepSpec, task);
            mOperations.CherrypickBranch(mRepSpec, task);
            mOperations.MergeToBranch(mRepSpec, task, mMain);
            ILaunchCodeReviewWindow launcher = CallRecorder.Create<ILaunchCodeReviewWindow>(out reviewWindow);
            mOperations.CreateReview(mRepSpec, task, launcher);
            MergeRequestCreationData mergeRequest = new MergeRequestCreationData();
            mergeRequest.SourceBranch = task;
            mergeRequest.DestinationBranch = mMain;
            mergeRequest.Title = "task";
            mOperations.CreateMergeRequest(mRepSpec, mergeRequest, launcher);

            // The third argument of MergeFrom is the merge type: a label merge for MergeBranch,
            // then a cherry pick for CherrypickBranch.
            Assert.Equal(EnumMergeType.BranchLabelMerge, mLauncher.CallsTo("MergeFrom")[0][2]);
            Assert.Equal(EnumMergeType.BranchCherryPick, mLauncher.CallsTo("MergeFrom")[1][2]);
            // MergeToBranch goes through MergeFromInterval with main as the destination in the
            // third argument.
            Assert.Same(mMain, mLauncher.CallsTo("MergeFromInterval")[0][2]);
            // The review window's Show gets the review as its third argument, and the review
            // targets the task branch.
            ReviewInfo review = (ReviewInfo)reviewWindow.CallsTo("Show")[0][2];
            Assert.Equal(task.Id, review.TargetId);
            Assert.Equal(MergeRequestStatus.Open, ((ReviewInfo)reviewWindow.CallsTo("Show")[1][2]).MergeRequestStatus);
            // Two reviews stored: one from CreateReview and one from CreateMergeRequest.
            Assert.Equal(2, Plastic.API.FindQuery(mRepSpec, "find review").Result[0].Count);
        }

        /// <summary>
        /// Lists hidden branches through a query and returns its first result set.
        /// </summary>
        System.Collections.IList HiddenBranches()
        {
            return Plastic.API.FindQuery(mRepSpec, "find branch where hidden = 'true'").Result[0];
        }

        readonly BranchInfo mMain;
        readonly BranchOperations mOperations;
        readonly CallRecorder mLauncher;
        readonly CallRecorder mView;
    }
}

/*
 * Integration tests that run MergeController and MergeViewLogic against a real test workspace and
 * its repository. Each test builds a small history from "path=content" specs, computes a merge,
 * applies it, and then checks file contents, merge links, conflict lists or view state. The merge
 * tests call CalculateMerge before ProcessMerges on the controller. The view-based tests call
 * Refresh before ProcessMerges, so the recording view holds a tree whose checked paths can be
 * passed back in. The helpers at the end write checkins directly into the repository, so tests
 * that need those changes on disk update the workspace afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Codice.Client.BaseCommands.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.IncomingChanges;
using IncomingChangesMenuOperations = PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangesMenuOperations;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit does not run test classes in the same named collection in parallel, so these tests
    /// never run alongside others in "ConfigFolder".
    /// </summary>
    [Collection("ConfigFolder")]
    public class WorkspaceMergeControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh workspace, and
        /// mRepository always points at that workspace's repository.
        /// </summary>
        public WorkspaceMergeControllerTests()
        {
            mWk = new TestWorkspace();
            mRepository = WorkspaceContent.GetRepository(mWk.Info);
        }

        /// <summary>
        /// xUnit calls this after each test, so the workspace created in the constructor lives for
        /// exactly one test.
        /// </summary>
        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void BranchMergeWritesSourceChangesAndMergesBothSidesOfAFile()
        {
            // In the base, a.txt is three lines. The task changes line one, main changes line
            // three, and only the task touches b.txt or adds d.txt. The three files therefore land
            // in three categories: a mergeable file conflict, a source-only change, and an add.
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\nthree\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset,
                "/a.txt=ONE\ntwo\nthree\n", "/b.txt=bee 2", "/d.txt=dee");
            mWk.CheckinFiles("a.txt=one\ntwo\nTHREE\n");

            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);

            MergeTreeResult result = controller.MergeResult.ResultConflicts;
            // The text merge has not run yet at this point, so a.txt is still listed as a conflict
            // even though it will resolve automatically.
            Assert.Equal("/a.txt", Assert.Single(result.FileConflicts).SrcDiff.Path);
            Assert.Equal("/b.txt", Assert.Single(result.FilesModifiedOnSource).SrcDiff.Path);
            Assert.Equal("/d.txt", Assert.Single(result.AddsToApply).Path);
            // The task branch starts at baseCset, so that changeset is the merge ancestor.
            Assert.Equal(baseCset, controller.MergeResult.AncestorCsetIds[0]);

            // MergeContributorType.Both lets the text merge combine the two edits to a.txt. The
            // empty error list stays empty because nothing needs manual solving.
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal("ONE\ntwo\nTHREE\n", mWk.Read("a.txt"));
            Assert.Equal("bee 2", mWk.Read("b.txt"));
            Assert.Equal("dee", mWk.Read("d.txt"));
            Assert.True(controller.HasMergeFinished());
            // After a finished merge, the workspace holds exactly one pending merge link, and its
            // source is the task head.
            Assert.Equal(task.Changeset, Assert.Single(Assert.Single(
                mWk.Api.GetPendingMergeLinks(mWk.Info)).Value).SourceChangesetId);
            // The added file shows up as a pending "Added" change, which is what lets the checkin
            // below include it.
            Assert.Contains("d.txt Added", GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes.ConvertAll(mWk.Describe));

            long merged = mWk.Api.CheckinPendingChanges(mWk.Info, "merge");
            Assert.NotNull(mRepository.GetTree(merged).GetRevision("/d.txt"));
        }

        [Fact]
        public void AConflictTheTextMergeCantSolveIsReportedUntilTheSourceIsKept()
        {
            // One-line files edited differently on both sides give the text merge no way to
            // combine them. b.txt is changed only on the task, so it still merges.
            long baseCset = mWk.CheckinFiles("a.txt=one\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=task\n", "/b.txt=bee 2");
            mWk.CheckinFiles("a.txt=main\n");
            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);

            List<ItemError> errors = new List<ItemError>();
            controller.ProcessMerges(null, MergeContributorType.Both, null, errors);

            // a.txt is reported as an error and keeps main's content, while b.txt is applied
            // anyway. A failing file does not stop the rest of the merge.
            Assert.Equal("/a.txt", Assert.Single(errors).Path);
            Assert.Equal("main\n", mWk.Read("a.txt"));
            Assert.Equal("bee 2", mWk.Read("b.txt"));
            Assert.False(controller.HasMergeFinished());
            // No pending merge link is written while a conflict is left, yet LaunchInProgressMerge
            // still finds the merge and reopens it through the launcher's MergeFrom.
            Assert.Empty(mWk.Api.GetPendingMergeLinks(mWk.Info));
            CallRecorder launcher;
            PlasticGui.Help.Actions.LaunchInProgressMerge.Run(
                mWk.Info, mWk.Api, CallRecorder.Create<IMergeViewLauncher>(out launcher));
            object[] reopened = Assert.Single(launcher.CallsTo("MergeFrom"));
            // In the recorded MergeFrom call, the second argument is the source changeset and the
            // third is the merge type.
            Assert.Equal(task.Changeset, ((ChangesetInfo)reopened[1]).ChangesetId);
            Assert.Equal(EnumMergeType.ChangesetMerge, reopened[2]);

            // The same error list is reused, so it still holds the earlier /a.txt entry.
            // OnlySource takes the task's version of a.txt, which finishes the merge and clears
            // the in-progress links.
            controller.ProcessMerges(null, MergeContributorType.OnlySource, null, errors);
            Assert.Equal("task\n", mWk.Read("a.txt"));
            Assert.True(controller.HasMergeFinished());
            Assert.Empty(mWk.Api.GetInProgressMergeLinks(mWk.Info));
        }

        [Fact]
        public void AMergeFromAnotherChangesetIsNotTakenAsTheMergeInProgress()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one\n", "b.txt=bee");
            // other is the first task changeset, which only changes b.txt. conflicting is the next
            // one on the same branch and edits a.txt, which main also edits, so the merge from it
            // is left with a conflict.
            BranchInfo task = CheckinOnBranch(baseCset, "/b.txt=bee 2");
            ChangesetInfo other = mRepository.GetChangeset(task.Changeset);
            ChangesetInfo conflicting = CheckinOn(task, "/a.txt=task\n");
            mWk.CheckinFiles("a.txt=main\n");
            MergeController merge = NewController(conflicting, EnumMergeType.ChangesetMerge);
            merge.CalculateMerge(true, false, null, null, null);
            merge.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            // After the conflicted merge from conflicting, a new controller for that same
            // changeset skips the pending-changes check, while one for a different changeset still
            // needs it.
            Assert.False(NewController(conflicting, EnumMergeType.ChangesetMerge).IsPendingChangesInWorkspaceCheckNeeded());
            Assert.True(NewController(other, EnumMergeType.ChangesetMerge).IsPendingChangesInWorkspaceCheckNeeded());
        }

        [Fact]
        public void ACherryPickLeftWithConflictsIsTakenAsTheMergeInProgress()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one\n", "b.txt=bee");
            // Same setup as the previous test, but the conflicted operation is a cherry-pick.
            ChangesetInfo conflicting = CheckinOn(CheckinOnBranch(baseCset, "/b.txt=bee 2"), "/a.txt=task\n");
            mWk.CheckinFiles("a.txt=main\n");
            MergeController cherryPick = NewController(conflicting, EnumMergeType.ChangesetCherryPick);
            cherryPick.CalculateMerge(true, false, null, null, null);
            cherryPick.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            // A cherry-pick left with conflicts also counts as the merge in progress for a new
            // cherry-pick controller from the same changeset.
            Assert.False(NewController(conflicting, EnumMergeType.ChangesetCherryPick).IsPendingChangesInWorkspaceCheckNeeded());
        }

        [Fact]
        public void ACheckedInMergeIsTheAncestorOfTheNextMergeFromTheSameBranch()
        {
            // The first merge is a clean text merge: the task changes line one and main changes
            // line two.
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=ONE\ntwo\n");
            mWk.CheckinFiles("a.txt=one\nTWO\n");
            MergeController first = NewController(task, EnumMergeType.ChangesetMerge);
            first.CalculateMerge(true, false, null, null, null);
            first.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());
            // Checking in records the merge, which is what moves the ancestor used by the next
            // merge.
            WorkspaceOperations.Checkin(mWk.Info, new List<string> { mWk.Info.ClientPath }, "merge");
            // task was fetched before the checkin on the next line, so its Changeset is still the
            // head that was merged.
            long mergedTaskHead = task.Changeset;
            CheckinOn(task, "/b.txt=bee 2");

            // The branch is fetched again to pick up the new head that changes b.txt.
            MergeController second = NewController(mRepository.GetBranch("/main/task"), EnumMergeType.ChangesetMerge);
            second.CalculateMerge(true, false, null, null, null);

            // The ancestor is the task head already merged, not baseCset. For that reason the
            // earlier a.txt edits neither conflict nor reappear, and only b.txt is left to bring
            // over.
            Assert.Equal(mergedTaskHead, second.MergeResult.AncestorCsetIds[0]);
            Assert.Empty(second.MergeResult.ResultConflicts.FileConflicts);
            Assert.Equal("/b.txt", Assert.Single(second.MergeResult.ResultConflicts.FilesModifiedOnSource).SrcDiff.Path);
        }

        [Fact]
        public void ChangesetCherryPickTakesOnlyThatChangesetsChanges()
        {
            // The task gets two changesets: the first edits a.txt and the second edits b.txt. Only
            // the second is cherry-picked.
            long baseCset = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=alpha 2");
            ChangesetInfo second = CheckinOn(task, "/b.txt=beta 2");

            MergeController controller = NewController(second, EnumMergeType.ChangesetCherryPick);
            controller.CalculateMerge(true, false, null, null, null);
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            // a.txt keeps its base content because the cherry-pick leaves the first task changeset
            // out.
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("beta 2", mWk.Read("b.txt"));

            // Undoing every change under the workspace root drops the applied cherry-pick. The
            // same changeset can then be cherry-picked again and applies its change a second time.
            mWk.Api.UndoCheckout(mWk.Info, new[] { mWk.Info.ClientPath }, null);
            Assert.Equal("beta", mWk.Read("b.txt"));
            MergeController again = NewController(second, EnumMergeType.ChangesetCherryPick);
            again.CalculateMerge(true, false, null, null, null);
            again.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());
            Assert.Equal("beta 2", mWk.Read("b.txt"));
        }

        [Fact]
        public void IntervalCherryPickAndLabelMergeTakeTheChangesOfTheirChangesets()
        {
            // The three task changesets each change one file: a.txt, then b.txt, then c.txt.
            long baseCset = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta", "c.txt=gamma");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=alpha 2");
            ChangesetInfo first = mRepository.GetChangeset(task.Changeset);
            CheckinOn(task, "/b.txt=beta 2");
            ChangesetInfo third = CheckinOn(task, "/c.txt=gamma 2");

            // For the interval, third is passed as the source and first as the second object. The
            // result keeps a.txt at "alpha", so the interval takes the changes after first up to
            // and including third.
            MergeController interval = new MergeController(mWk.Info, mWk.RepSpec, third, first,
                EnumMergeType.ChangesetIntervalCherryPick, false, new PlasticNotifier());
            interval.CalculateMerge(true, false, null, null, null);
            interval.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal(new[] { "alpha", "beta 2", "gamma 2" }, new[] { mWk.Read("a.txt"), mWk.Read("b.txt"), mWk.Read("c.txt") });

            // The workspace is reset before the label merge so its expected contents reflect only
            // the label merge.
            WorkspaceOperations.Undo(mWk.Info, new List<string> { mWk.Info.ClientPath });
            // The label marks the first task changeset, so merging it brings only the a.txt
            // change.
            MarkerInfo label = mRepository.CreateLabel("v1", first.ChangesetId, "", Environment.UserName);
            MergeController labelMerge = NewController(label, EnumMergeType.LabelMerge);
            labelMerge.CalculateMerge(true, false, null, null, null);
            labelMerge.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal(new[] { "alpha 2", "beta", "gamma" }, new[] { mWk.Read("a.txt"), mWk.Read("b.txt"), mWk.Read("c.txt") });
        }

        [Fact]
        public void AnAddOnBothSidesIsADirectoryConflictSolvedByKeepingTheSource()
        {
            // n.txt is added independently on both sides, so the two items share a path but not an
            // identity.
            long baseCset = mWk.CheckinFiles("a.txt=alpha");
            BranchInfo task = CheckinOnBranch(baseCset, "/n.txt=from task");
            mWk.CheckinFiles("n.txt=from main");

            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);
            DirectoryConflict conflict = (DirectoryConflict)Assert.Single(
                controller.MergeResult.ResultConflicts.DirectoryConflicts);
            // An add on both sides comes back as an EvilTwinConflict, a kind of directory
            // conflict.
            Assert.IsType<EvilTwinConflict>(conflict);
            // While the directory conflict is open, the controller is not ready to process: either
            // CanMerge is false or a directory conflict is still pending.
            Assert.False(controller.CanMerge() && controller.GetPendingDirectoryConflicts() == 0);

            // KeepSrcChanges resolves the conflict in favour of the task's n.txt. The conflict
            // must be solved on the controller before ProcessMerges, or the pending count stays
            // above zero.
            controller.ResolveDirectoryConflict(new DirectoryConflictResolutionData(
                conflict, null, controller.GetRootMountPoint().Mount,
                DirectoryConflictResolveActions.KeepSrcChanges, null));

            Assert.Equal(0, controller.GetPendingDirectoryConflicts());
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());
            Assert.Equal("from task", mWk.Read("n.txt"));
        }

        [Fact]
        public void MergeViewShowsTheMergeByCategoryAndProcessesItAfterSolvingTheDirectoryConflict()
        {
            // The history holds one directory conflict (n.txt added on both sides), one
            // text-mergeable file conflict (a.txt) and one source-only change (b.txt).
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=ONE\ntwo\n", "/b.txt=bee 2", "/n.txt=from task");
            mWk.CheckinFiles("a.txt=one\nTWO\n", "n.txt=from main");
            RecordingMergeView view = new RecordingMergeView();
            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            // The controller is shared with the logic, and the recording view captures the tree
            // the logic builds. Nulls fill the collaborators this flow does not reach.
            MergeViewLogic logic = new MergeViewLogic(mWk.Info, mWk.RepSpec, EnumMergeType.ChangesetMerge, false,
                controller, null, new PlasticNotifier(), ShowIncomingChangesFrom.NotificationBar,
                new MergeViewCheckedStateManager(), null, null, null, null, view, null,
                new RecordingProgressControls(), null, null);

            logic.Refresh();

            // Categories come back in a fixed order with one child each, mirroring the three cases
            // built above.
            Assert.Equal(new[] { "DirectoryConflicts 1", "FileConflicts 1", "Changed 1" },
                view.Tree.GetNodes().ConvertAll(category => category.CategoryType + " " + category.GetChildrenCount()));
            Assert.Equal(1, MergeChangesTreeParser.GetUnsolvedDirectoryConflictsCount(view.Tree));
            Assert.Equal(1, MergeChangesTreeParser.GetFileConflictsCount(view.Tree));
            // A directory conflict allows only copying its path and diffing source with
            // destination, while a file conflict also allows annotate.
            Assert.Equal(MergeMenuOperations.CopyFilePath | MergeMenuOperations.DiffSourceWithDestination,
                UpdateMergeMenu.GetAvailableMenuOperations(GetSelectedMergeChangesGroupInfo.For(
                    view.Tree.GetNodes()[0].GetChanges(), false)));
            Assert.True(UpdateMergeMenu.GetAvailableMenuOperations(GetSelectedMergeChangesGroupInfo.For(
                view.Tree.GetNodes()[1].GetChanges(), false)).HasFlag(MergeMenuOperations.ShowAnnotate));
            // The changes-to-apply caption uses the singular form with "5 bytes". That matches the
            // five UTF-8 bytes of "bee 2", so only b.txt counts toward it here.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.MergeFilesToDownloadCaptionSingular,
                "5 bytes"), MergeViewTexts.GetChangesToApplyCaption(
                MergeChangesTreeParser.GetChangesToApplySummary(view.Tree)));

            DirectoryConflict conflict = view.Tree.GetNodes()[0].GetChanges()[0].DirectoryConflict;
            // Resolving through the logic rather than the controller refreshes the view's tree,
            // which is why the unsolved count read from it drops to zero.
            logic.ResolveDirectoryConflicts(new List<DirectoryConflictResolutionData> {
                new DirectoryConflictResolutionData(conflict, null, controller.GetRootMountPoint().Mount,
                    DirectoryConflictResolveActions.KeepSrcChanges, null) });
            Assert.Equal(0, MergeChangesTreeParser.GetUnsolvedDirectoryConflictsCount(view.Tree));

            // The paths checked in the view's tree are passed in, so every node shown by Refresh
            // is processed.
            logic.ProcessMerges(Fake<IWorkspaceWindow>.Create(), Fake<IViewSwitcher>.Create(), new RecordingGuiMessage(),
                null, view.Tree.GetCheckedPaths(), MergeContributorType.Both, null, false, null, null, null);

            Assert.Equal("ONE\nTWO\n", mWk.Read("a.txt"));
            Assert.Equal("bee 2", mWk.Read("b.txt"));
            Assert.Equal("from task", mWk.Read("n.txt"));
            Assert.True(view.HasMergeFinished);
            // Once processed, the status text becomes the "already processed" message.
            Assert.True(MergeViewTexts.IsMergeAlreadyProcessedMessage(controller.GetTextForStatus()));
        }

        [Fact]
        public void IncomingChangesViewMergesTheBranchHeadWithTheLocalChangesAndLoadsIt()
        {
            // Main gets two changesets. The workspace is moved back to the first one and a.txt is
            // edited locally on line one, while the head edits line two and adds c.txt.
            long first = mWk.CheckinFiles("a.txt=one\ntwo\n", "b.txt=bee");
            long head = mWk.CheckinFiles("a.txt=one\nTWO\n", "c.txt=sea");
            WorkspaceOperations.Update(mWk.Info, first);
            mWk.Write("a.txt", "ONE\ntwo\n");
            RecordingMergeView view = new RecordingMergeView();
            PlasticNotifier notifier = new PlasticNotifier();
            // The incoming merge takes the /main branch as its source with no destination object.
            // The true flag is passed to both the controller and the logic.
            MergeController controller = new MergeController(mWk.Info, mWk.RepSpec, mRepository.GetBranch("/main"),
                null, EnumMergeType.IncomingMerge, true, notifier);
            MergeViewLogic logic = new MergeViewLogic(mWk.Info, mWk.RepSpec, EnumMergeType.IncomingMerge, true,
                controller, new MergeViewLogic.GetWorkingBranch(), notifier, ShowIncomingChangesFrom.NotificationBar,
                new MergeViewCheckedStateManager(), null, null, null, null, view, null,
                new RecordingProgressControls(), null, null);

            logic.Refresh();

            // The local edit and the head's edit to a.txt form one file conflict, and c.txt
            // arrives as an add.
            Assert.Equal(new[] { "FileConflicts 1", "Added 1" },
                view.Tree.GetNodes().ConvertAll(category => category.CategoryType + " " + category.GetChildrenCount()));
            // A file conflict in incoming changes offers the merge choices and both diffs, while
            // an added file offers none.
            Assert.Equal(IncomingChangesMenuOperations.MergeContributors |
                IncomingChangesMenuOperations.MergeKeepingSourceChanges |
                IncomingChangesMenuOperations.MergeKeepingWorkspaceChanges |
                IncomingChangesMenuOperations.DiffYoursWithIncoming | IncomingChangesMenuOperations.DiffIncomingChanges,
                UpdateIncomingChangesMenu.GetAvailableMenuOperations(
                    GetSelectedIncomingChangesGroupInfo.For(view.Tree.GetNodes()[0].GetChanges())));
            Assert.Equal(IncomingChangesMenuOperations.None, UpdateIncomingChangesMenu.GetAvailableMenuOperations(
                GetSelectedIncomingChangesGroupInfo.For(view.Tree.GetNodes()[1].GetChanges())));

            // An empty path list is passed here, yet the whole merge is applied. The workspace
            // then loads the branch head, so the local edit and the incoming one end up combined
            // on top of head.
            logic.ProcessMerges(Fake<IWorkspaceWindow>.Create(), Fake<IViewSwitcher>.Create(), new RecordingGuiMessage(),
                null, new List<string>(), MergeContributorType.Both, null, false, null, null, null);

            Assert.Equal("ONE\nTWO\n", mWk.Read("a.txt"));
            Assert.Equal("sea", mWk.Read("c.txt"));
            Assert.Equal(head, mWk.Api.GetLoadedChangeset(mWk.Info));
            Assert.True(view.HasMergeFinished);
        }

        [Fact]
        public void AMergeCancelledAtItsFirstFileKeepsThatFileAndAppliesNoMore()
        {
            long baseCset = mWk.CheckinFiles("a.txt=alpha");
            // The task adds three files and main changes nothing, so the merge is three adds with
            // no conflicts.
            BranchInfo task = CheckinOnBranch(baseCset, "/b.txt=bee", "/c.txt=sea", "/d.txt=dee");
            RecordingMergeView view = new RecordingMergeView();
            CancellingNotifier notifier = new CancellingNotifier();
            CallRecorder progress;
            MergeController controller = new MergeController(
                mWk.Info, mWk.RepSpec, task, null, EnumMergeType.ChangesetMerge, false, notifier);
            MergeViewLogic logic = new MergeViewLogic(mWk.Info, mWk.RepSpec, EnumMergeType.ChangesetMerge, false,
                controller, null, notifier, ShowIncomingChangesFrom.NotificationBar,
                new MergeViewCheckedStateManager(), null, null, null, null, view, null,
                CallRecorder.Create<IProgressControls>(out progress), null, null);
            // Logic is assigned only after Refresh, so progress reported while the view is built
            // is not cancelled.
            logic.Refresh();
            notifier.Logic = logic;

            // The notifier cancels on the first progress element it receives while processing.
            logic.ProcessMerges(Fake<IWorkspaceWindow>.Create(), Fake<IViewSwitcher>.Create(), new RecordingGuiMessage(),
                null, view.Tree.GetCheckedPaths(), MergeContributorType.Both, null, false, null, null, null);

            // Exactly one progress message is recorded before cancelling, and it is a repository
            // path; the leading '/' is trimmed to get the workspace-relative name.
            string first = Assert.Single(notifier.Reported);
            // Only one of the three added files reaches disk, and it is the file named in that one
            // progress message.
            Assert.Equal(1, new[] { "b.txt", "c.txt", "d.txt" }.Count(
                file => System.IO.File.Exists(mWk.GetPath(file))));
            Assert.True(System.IO.File.Exists(mWk.GetPath(first.TrimStart('/'))));
            Assert.False(view.HasMergeFinished);
            // A cancelled merge is not finished and leaves no pending merge link.
            Assert.Empty(mWk.Api.GetPendingMergeLinks(mWk.Info));
            Assert.Contains(PlasticLocalization.GetString(PlasticLocalization.Name.CancelingMerge),
                progress.CallsTo("ShowProgress").ConvertAll(args => (string)args[0]));
            // The progress controls show the cancelling message and end with HideProgress, so the
            // last recorded call must be HideProgress.
            Assert.Equal("HideProgress", progress.Calls[progress.Calls.Count - 1].Key);
            Assert.False(notifier.Cancel);
        }

        [Fact]
        public void EachDirectoryConflictKindTellsItsWaysToBeSolved()
        {
            // The branch is created directly rather than through CheckinOnBranch because its first
            // checkin needs tree edits, which CheckinTree supports.
            long baseCset = mWk.CheckinFiles("c.txt=see", "d.txt=dee", "m.txt=em", "v.txt=vee");
            BranchInfo task = mRepository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            // On the task, m.txt and v.txt are moved, d.txt is deleted, c.txt is changed and n.txt
            // is added.
            CheckinTree(task, tree => { Move(tree, "/m.txt", "/m2.txt"); Move(tree, "/v.txt", "/v2.txt"); tree.Remove("/d.txt"); },
                "/c.txt=see 2", "/n.txt=from task");
            // On main, v.txt is moved elsewhere, c.txt and m.txt are deleted, d.txt is changed and
            // n.txt is added. Each pair of actions gives one directory conflict kind.
            CheckinTree(mRepository.GetBranch("/main"), tree => { Move(tree, "/v.txt", "/v3.txt");
                tree.Remove("/c.txt"); tree.Remove("/m.txt"); }, "/d.txt=dee 2", "/n.txt=from main");
            // CheckinTree writes to the repository only, so the workspace is updated to main's new
            // head before merging into it.
            WorkspaceOperations.Update(mWk.Info, mRepository.GetBranch("/main").Changeset);

            MergeController controller = NewController(mRepository.GetBranch("/main/task"), EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);

            List<string> kinds = new List<string>();
            foreach (DirectoryConflict conflict in controller.MergeResult.ResultConflicts.DirectoryConflicts)
            {
                DirectoryConflictUserInfo userInfo;
                DirectoryConflictAction[] actions;
                DirectoryConflictResolutionInfo.FromDirectoryConflict(
                    controller.GetRootMountPoint(), conflict, false, out userInfo, out actions);
                kinds.Add(userInfo.Title + (DirectoryConflictResolutionInfo.HasRenameOption(actions) ? " +rename" : ""));
            }
            // The conflict order is not relied on; sorting ordinally makes the comparison fixed.
            kinds.Sort(StringComparer.Ordinal);

            // Of the five kinds, only the evil twin offers a rename among its actions.
            Assert.Equal(new[] { "Change/delete conflict", "Delete/change conflict", "Divergent move conflict",
                "Evil twin +rename", "Move/delete conflict" }, kinds);
            // With suffix "2", the proposed name for n.txt inserts "_2" before the extension.
            Assert.Equal("n_2.txt", DirectoryConflictResolutionInfo.GetProposeNewItemName(
                controller.MergeResult.ResultConflicts.EvilTwins[0] as DirectoryConflict, "2"));
        }

        [Fact]
        public void ApplyingAShelveMergesItsChangesIntoTheWorkspace()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\n", "b.txt=bee");
            // The local edit to line one is shelved and then undone, and afterwards main edits
            // line two. Applying the shelve must therefore merge rather than overwrite.
            mWk.Write("a.txt", "ONE\ntwo\n");
            ShelveData shelve = WorkspaceOperations.Shelve(mWk.Info, new List<string> { mWk.Info.ClientPath }, "shelved");
            WorkspaceOperations.Undo(mWk.Info, new List<string> { mWk.Info.ClientPath });
            mWk.CheckinFiles("a.txt=one\nTWO\n");

            // Passing the shelve's info as the source of a ChangesetCherryPick makes the
            // controller treat it as a shelveset merge.
            MergeController controller = NewController(shelve.Info, EnumMergeType.ChangesetCherryPick);
            Assert.True(controller.IsShelvesetMerge());
            controller.CalculateMerge(true, false, null, null, null);
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal("ONE\nTWO\n", mWk.Read("a.txt"));
            // b.txt was not in the shelve, so it keeps its checked-in content.
            Assert.Equal("bee", mWk.Read("b.txt"));
        }

        [Fact]
        public void MergeToChecksInTheMergeOnTheDestinationBranch()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=ONE\ntwo\n", "/b.txt=bee 2");
            mWk.CheckinFiles("a.txt=one\nTWO\n");
            BranchInfo main = mRepository.GetBranch("/main");

            // BranchMergeTo merges the task into main in the repository without going through
            // workspace files. main is passed as the destination object.
            MergeController controller = new MergeController(mWk.Info, mWk.RepSpec, task, main,
                EnumMergeType.BranchMergeTo, false, new PlasticNotifier());
            controller.CalculateMerge(true, false, null, null, null);
            // The a.txt conflict keeps CanMerge false until SolveMergeToFileConflicts runs. The
            // text merge can combine the line-one and line-two edits, so it returns true.
            Assert.False(controller.CanMerge());
            Assert.True(controller.SolveMergeToFileConflicts(null, MergeContributorType.Both, null));
            // ApplyMergeTo checks in the result on the destination with the given comment, making
            // that changeset main's new head.
            ClientMergeToResult result = controller.ApplyMergeTo("merge from task");

            Dictionary<string, RevisionInfo> head = mRepository.GetTree(
                mRepository.GetBranch("/main").Changeset).GetRevisionsByPath();
            Assert.Equal(result.Changeset.ChangesetId, mRepository.GetBranch("/main").Changeset);
            // The merged contents are read from main's head tree in the repository, not from the
            // workspace.
            Assert.Equal("ONE\nTWO\n", Encoding.UTF8.GetString(mRepository.GetContent(head["/a.txt"].Id)));
            Assert.Equal("bee 2", Encoding.UTF8.GetString(mRepository.GetContent(head["/b.txt"].Id)));
        }

        [Fact]
        public void RevertToAnOlderChangesetUndoesThePendingChangesAndSubtractsTheNewerOnes()
        {
            // After first, a.txt is changed and c.txt is added in a second changeset, and b.txt is
            // then edited locally without a checkin.
            long first = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.CheckinFiles("a.txt=alpha 2", "c.txt=gamma");
            mWk.Write("b.txt", "beta changed here");
            RecordingGuiMessage guiMessage = new RecordingGuiMessage();
            guiMessage.Answer = true;

            // Reverting to first has to drop the local b.txt edit and also undo the later
            // changeset's change and add.
            PlasticGui.WorkspaceWindow.QueryViews.Changesets.RevertToChangesetOperation.RevertTo(mWk.Info,
                Fake<IViewSwitcher>.Create(), Fake<IWorkspaceWindow>.Create(), new RecordingProgressControls(),
                new PlasticGui.WorkspaceWindow.QueryViews.Changesets.RevertToChangesetOperation.GetStatusFromWorkspace(),
                new PlasticGui.WorkspaceWindow.QueryViews.Changesets.RevertToChangesetOperation.UndoCheckout(),
                new PlasticGui.WorkspaceWindow.QueryViews.Changesets.RevertToChangesetOperation.RevertToChangesetMergeController(),
                guiMessage, mRepository.GetChangeset(first), null, null, null, null);

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("beta", mWk.Read("b.txt"));
            Assert.False(System.IO.File.Exists(mWk.GetPath("c.txt")));
        }

        [Fact]
        public void TheWorkspacePathOfADifferenceIsWhereTheWorkspaceHasItsItem()
        {
            // The revisions by path are taken at the first changeset, before the move, so tree
            // still keys a.txt under its old path.
            long first = mWk.CheckinFiles("a.txt=alpha");
            Dictionary<string, RevisionInfo> tree = mRepository.GetTree(first).GetRevisionsByPath();
            CheckinTree(mRepository.GetBranch("/main"), t => Move(t, "/a.txt", "/b.txt"));
            WorkspaceOperations.Update(mWk.Info, mRepository.GetBranch("/main").Changeset);

            // The difference carries the old path /a.txt and the item's id. The expected answer is
            // where that item now sits in the workspace, b.txt, after the move and update.
            DiffChanged difference = new DiffChanged(tree["/a.txt"], 0, "/a.txt", -1, Difference.DiffNodeStatus.Changed);
            difference.ItemId = tree["/a.txt"].ItemId;

            Assert.Equal(mWk.GetPath("b.txt"), PlasticGui.WorkspaceWindow.Diff.CalculateItemWorkspacePath.FromDifference(
                mWk.Info, Codice.CM.Common.Mount.MountPointWithPath.BuildWorkspaceRootMountPoint(mWk.RepSpec), difference));
        }

        /// <summary>
        /// Builds a controller from the given source with no destination object, the false flag and
        /// a fresh notifier. Tests that need a destination, an interval or a custom notifier call
        /// the constructor directly.
        /// </summary>
        MergeController NewController(ObjectInfo source, EnumMergeType mergeType)
        {
            return new MergeController(mWk.Info, mWk.RepSpec, source, null, mergeType, false, new PlasticNotifier());
        }

        /// <summary>
        /// Always creates "/main/task", so each test can call this at most once. The branch is
        /// fetched again after the checkin because the BranchInfo from CreateBranch still points at
        /// baseCset.
        /// </summary>
        BranchInfo CheckinOnBranch(long baseCset, params string[] files)
        {
            BranchInfo task = mRepository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            CheckinOn(task, files);
            return mRepository.GetBranch("/main/task");
        }

        /// <summary>
        /// Checks in on the branch's latest head, fetched again by name, so a stale BranchInfo
        /// still adds on top of the newest changeset. The files are overlaid on the full head tree.
        /// </summary>
        ChangesetInfo CheckinOn(BranchInfo branch, params string[] files)
        {
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            // Each spec is split on '=': the path is the text before the first '=', and only the
            // text between the first and second '=' becomes the content. A repeated path keeps its
            // last value.
            foreach (string file in files)
                contents[file.Split('=')[0]] = Encoding.UTF8.GetBytes(file.Split('=')[1]);

            return mRepository.Checkin(mRepository.GetBranch(branch.Name), "task", Environment.UserName,
                mRepository.GetTree(mRepository.GetBranch(branch.Name).Changeset).GetRevisionsByPath(), contents);
        }

        /// <summary>
        /// Once Logic is set, every progress element is recorded and cancels the merge. Before
        /// that, progress passes through unchanged. The base call still runs in both cases.
        /// </summary>
        class CancellingNotifier : PlasticNotifier
        {
            internal MergeViewLogic Logic;
            internal readonly List<string> Reported = new List<string>();

            public override void SetProgressElement(Codice.Client.Interfaces.ProgressEventArgs progress)
            {
                if (Logic != null)
                {
                    Reported.Add(progress.Message);
                    Logic.Cancel();
                }

                base.SetProgressElement(progress);
            }
        }

        /// <summary>
        /// Keeps only the last tree and finished flag handed to UpdateData; the other view members
        /// do nothing.
        /// </summary>
        class RecordingMergeView : IMergeView
        {
            internal MergeChangesTree Tree;
            internal bool HasMergeFinished;

            ObjectInfo IMergeView.GetObjectInfo() { return null; }
            void IMergeView.UpdateTitle(string title) { }

            void IMergeView.UpdateData(
                MergeChangesTree mergeChangesTree, PlasticGui.WorkspaceWindow.BranchExplorer.ExplainMergeData explainMergeData,
                MergeSolvedFileConflicts solvedFileConflicts, bool isIncomingMerge, bool isMergeTo, bool mergeHasFinished)
            {
                Tree = mergeChangesTree;
                HasMergeFinished = mergeHasFinished;
            }

            void IMergeView.UpdateSolvedDirectoryConflicts() { }
            void IMergeView.UpdateSolvedFileConflicts(MergeSolvedFileConflicts solvedFileConflicts) { }
            void IMergeView.ShowMessage(string title, string message, bool isErrorMessage) { }
            /// <summary>
            /// Returns empty comments without cancelling, so any flow that asks for comments goes
            /// on.
            /// </summary>
            string IMergeView.GetComments(out bool userCancelled) { userCancelled = false; return string.Empty; }
            void IMergeView.DisableProcessMergesButton() { }
            void IMergeView.ShowCancelButton() { }
            void IMergeView.HideCancelButton() { }
            void IMergeView.EnableResolveDirectoryConflictsControls() { }
            void IMergeView.DisableResolveDirectoryConflictsControls() { }
        }

        /// <summary>
        /// Works on the passed BranchInfo's Changeset without fetching it again, so callers must
        /// pass a branch whose head is current. The edit callback changes the path-to-revision map
        /// before the new contents are overlaid.
        /// </summary>
        void CheckinTree(BranchInfo branch, Action<Dictionary<string, RevisionInfo>> edit, params string[] files)
        {
            Dictionary<string, RevisionInfo> tree = mRepository.GetTree(branch.Changeset).GetRevisionsByPath();
            edit(tree);
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            // Same "path=content" parsing as CheckinOn.
            foreach (string file in files)
                contents[file.Split('=')[0]] = Encoding.UTF8.GetBytes(file.Split('=')[1]);
            mRepository.Checkin(branch, "edit", Environment.UserName, tree, contents);
        }

        /// <summary>
        /// Keeps the same RevisionInfo under the new path, so the item moves instead of being
        /// deleted and re-added. The Dictionary indexer throws KeyNotFoundException if from is
        /// absent.
        /// </summary>
        static void Move(Dictionary<string, RevisionInfo> tree, string from, string to)
        {
            tree[to] = tree[from];
            tree.Remove(from);
        }

        readonly TestWorkspace mWk;
        readonly RepositoryData mRepository;
    }
}

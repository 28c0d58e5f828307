/*
 * Runs Gluon workspace operations against a real TestWorkspace: undo, checkout, applying a shelve,
 * deleting private files, rename, explorer update, checkin with conflicts, and shelving.
 * Collaborators are either Fake proxies, which record method names only, or CallRecorder proxies,
 * which record arguments and can return scripted answers. The constructor builds one conflicts
 * dialog proxy for all checkins in a test, and the Checkin helper resets its recorded calls and
 * sets its answer before each run. GetChanges reads the pending changes from disk on every call,
 * so each assertion sees the current status. CheckinOnHead moves the branch head past the
 * workspace to set up conflicts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Checkin.Partial;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using GluonGui.WorkspaceWindow.Views.Checkin.Operations;
using GluonGui.WorkspaceWindow.Views.Shelves;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class GluonCheckinTests : IDisposable
    {
        public GluonCheckinTests()
        {
            mWk = new TestWorkspace();
            // The proxy goes into CheckinUIOperation, and the recorder lets tests script Show and
            // inspect its arguments.
            mConflictsDialogView = CallRecorder.Create<CheckinUIOperation.ICheckinConflictsDialog>(out mConflictsDialog);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void GluonUndoRestoresTheSelectedChangesOnly()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.Write("a.txt", "alpha changed");
            mWk.Write("b.txt", "beta changed");

            bool succeeded = false;
            // Only a.txt's change is undone; the last callback marks completion.
            new UndoUIOperation(mWk.Info, new GluonGui.ViewHost(),
                Fake<GluonGui.WorkspaceWindow.Views.Checkin.Operations.DependenciesHandler.IDependenciesDialog>.Create(), Fake<IProgressControls>.Create(), null, null)
                .Undo(GetChanges().FindAll(c => c.Path.EndsWith("a.txt")), new List<ChangeInfo>(),
                    null, () => succeeded = true);

            Assert.True(succeeded);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            // b.txt is still pending, so the undo touched nothing else.
            Assert.Equal("b.txt", Path.GetFileName(Assert.Single(GetChanges()).Path));
        }

        [Fact]
        public void GluonCheckoutOfAMovedFileKeepsTheMoveWhenMovesAreNoLongerSearched()
        {
            mWk.CheckinFiles("a.txt=alpha");
            // The file is moved on disk only; the moved-matching options in GetChanges pair the
            // two paths.
            File.Move(mWk.GetPath("a.txt"), mWk.GetPath("b.txt"));
            IPendingChangesUpdater updater = Fake<IPendingChangesUpdater>.Create();

            List<ChangeInfo> checkedOut = null;
            new CheckoutUIOperation(mWk.Info, new GluonGui.ViewHost(),
                Fake<GluonGui.WorkspaceWindow.Views.Checkin.Operations.DependenciesHandler.IDependenciesDialog>.Create(),
                Fake<IProgressControls>.Create(), Fake<GuiMessage.IGuiMessage>.Create(), updater)
                .Checkout(GetChanges(), new List<ChangeInfo>(), changes => checkedOut = changes);

            // With manual-move detection off, the status below can only report the move if the
            // checkout recorded it.
            PlasticGuiConfig.Get().Configuration.CommitCalculateManuallyMoved = false;
            Assert.Single(checkedOut);
            Assert.Contains("Update", Fake<IPendingChangesUpdater>.Of(updater).Calls);
            // Describe renders a change as the path, the change type and the origin.
            Assert.Equal("b.txt " + ChangeTypes.MovedChanged + " from a.txt", mWk.Describe(Assert.Single(GetChanges())));
        }

        [Fact]
        public void ApplyingTheAutomaticShelveBringsTheChangesBackAndDeletesIt()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("a.txt", "alpha shelved");
            // Shelving before a switch stores the change and reverts the file, as the next
            // assertion checks.
            mWk.Api.ShelvePendingChangesBeforeSwitch(mWk.Info, null);
            Assert.Equal("alpha", mWk.Read("a.txt"));

            // This is the workspace's only shelve.
            ChangesetInfo shelve = mWk.Api.GetShelvedChanges(mWk.Info).ShelvedChanges[0];
            ShelveOperations.ICheckinView checkinView = Fake<ShelveOperations.ICheckinView>.Create();

            ShelveOperations.ApplyPartialShelveset(mWk.Info, shelve,
                Fake<IRefreshView>.Create(), null, Fake<IRefreshableView>.Create(),
                Fake<IProgressControls>.Create(), checkinView,
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create(),
                Fake<IProgressOperationHandler>.Create(), Fake<PlasticGui.WorkspaceWindow.IShelvedChangesUpdater>.Create());

            Assert.Equal("alpha shelved", mWk.Read("a.txt"));
            Assert.Contains("OnShelvesetApplied", Fake<ShelveOperations.ICheckinView>.Of(checkinView).Calls);
            // Applying the automatic shelve also deletes it.
            Assert.Empty(mWk.Api.GetShelvedChanges(mWk.Info).ShelvedChanges);
        }

        [Fact]
        public void DeletingPrivateChangesRemovesThemFromDiskAndUpdatesThePendingChanges()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("new.txt", "private");
            Directory.CreateDirectory(mWk.GetPath("newdir"));
            mWk.Write("newdir/inner.txt", "private too");

            IPendingChangesUpdater updater = Fake<IPendingChangesUpdater>.Create();
            // Every pending change except a.txt is selected: the private file and the private
            // folder contents.
            CheckinViewDeleteOperation.DeletePrivate(
                GetChanges().FindAll(c => !c.Path.EndsWith("a.txt")), Fake<IProgressControls>.Create(),
                new GluonGui.ViewHost(), null, null, updater);

            Assert.False(File.Exists(mWk.GetPath("new.txt")));
            Assert.False(File.Exists(mWk.GetPath("newdir/inner.txt")));
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Contains("Update", Fake<IPendingChangesUpdater>.Of(updater).Calls);
        }

        [Fact]
        public void GluonRenameOfAPrivateFileMovesItOnDiskAndSelectsTheNewPath()
        {
            // a.txt is never checked in, so the rename works on a private file.
            mWk.Write("a.txt", "alpha");
            CallRecorder tree;
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IExplorerTreeRefreshableView treeView =
                CallRecorder.Create<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IExplorerTreeRefreshableView>(out tree);

            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations.RenameOperation.Rename(
                mWk.Info, new GluonGui.ViewHost(), treeView, Fake<IProgressControls>.Create(), false, false,
                mWk.GetPath("a.txt"), mWk.GetPath("b.txt"), false, null, null, null, null, null);

            Assert.Equal("alpha", mWk.Read("b.txt"));
            Assert.False(File.Exists(mWk.GetPath("a.txt")));
            // RefreshAndSelect gets a list holding only the new path.
            Assert.Equal(new List<string> { mWk.GetPath("b.txt") }, Assert.Single(tree.CallsTo("RefreshAndSelect"))[0]);
        }

        [Fact]
        public void GluonExplorerUpdateRefreshesTheModelAndAppendsTheReport()
        {
            CallRecorder model;
            CallRecorder report;
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation.IModelOperations operations =
                CallRecorder.Create<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation.IModelOperations>(out model);
            // Answers are keyed by method name: Update returns the report text, and
            // GetUpdateProgress returns a fresh progress object.
            model.Answers["Update"] = "a.txt updated";
            model.Answers["GetUpdateProgress"] = new UpdateProgress();
            bool succeeded = false;

            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation.UpdateExplorerTree(
                mWk.Info, new GluonGui.ViewHost(), operations, Fake<IProgressControls>.Create(), null,
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create(),
                CallRecorder.Create<PlasticGui.Gluon.IUpdateReport>(out report), null, null, null, null, null,
                () => succeeded = true);

            Assert.True(succeeded);
            Assert.Single(model.CallsTo("RefreshModel"));
            Assert.Equal("a.txt updated", Assert.Single(report.CallsTo("AppendReport"))[0]);
            // The report is appended but not shown.
            Assert.Empty(report.CallsTo("ShowUpdateReport"));
        }

        [Fact]
        public void GluonCheckinCreatesAChangesetWithTheSelectedChangesOnly()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.Write("a.txt", "alpha changed");
            mWk.Write("b.txt", "beta changed");

            long created = Checkin(GetChanges().FindAll(c => c.Path.EndsWith("a.txt")), GluonGui.Dialog.Result.Ok);

            Assert.Equal("alpha changed", GetContent(created, "/a.txt"));
            // b.txt wasn't selected, so the new changeset keeps its checked-in content.
            Assert.Equal("beta", GetContent(created, "/b.txt"));
            Assert.Equal("b.txt", Path.GetFileName(Assert.Single(GetChanges()).Path));
            Assert.Empty(mConflictsDialog.Calls);
        }

        [Fact]
        public void AFileChangedOnTheHeadTooIsMergedIntoTheWorkspaceBeforeItIsCheckedIn()
        {
            // The head changes line one and the workspace changes line three, so the two edits
            // merge without overlap.
            mWk.CheckinFiles("a.txt=one\ntwo\nthree\n");
            CheckinOnHead("/a.txt", "ONE\ntwo\nthree\n");
            mWk.Write("a.txt", "one\ntwo\nTHREE\n");

            long created = Checkin(GetChanges(), GluonGui.Dialog.Result.Ok);

            // The first attempt merges the head into the workspace and stops without a changeset;
            // the title passed to Show says there are conflicts to merge.
            Assert.Equal(-1, created);
            Assert.Equal(PlasticLocalization.Name.CheckinConflictsToMergeTitle,
                Assert.Single(mConflictsDialog.CallsTo("Show"))[1]);
            Assert.Equal("ONE\ntwo\nTHREE\n", mWk.Read("a.txt"));

            // After the merge the checkin goes through with both edits.
            created = Checkin(GetChanges(), GluonGui.Dialog.Result.Ok);
            Assert.Equal("ONE\ntwo\nTHREE\n", GetContent(created, "/a.txt"));
        }

        [Fact]
        public void AConflictTheUserAcceptsIsLeftOutOfTheCheckin()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            // b.txt is edited on the head and deleted locally; answering Ok leaves it out, so the
            // changeset keeps the head version while a.txt goes in.
            CheckinOnHead("/b.txt", "beta on head");
            mWk.Write("a.txt", "alpha changed");
            File.Delete(mWk.GetPath("b.txt"));

            long created = Checkin(GetChanges(), GluonGui.Dialog.Result.Ok);

            object[] show = Assert.Single(mConflictsDialog.CallsTo("Show"));
            Assert.Equal(PlasticLocalization.Name.CheckinConflictsTitle, show[1]);
            Assert.Equal("/b.txt", Assert.Single((IList<CheckinConflict>)show[0]).CmPath);
            Assert.Equal("alpha changed", GetContent(created, "/a.txt"));
            Assert.Equal("beta on head", GetContent(created, "/b.txt"));
        }

        [Fact]
        public void ACancelledConflictCreatesNoChangeset()
        {
            mWk.CheckinFiles("a.txt=alpha");
            CheckinOnHead("/a.txt", "alpha on head");
            File.Delete(mWk.GetPath("a.txt"));
            // The branch head before the attempt, to show that the cancel leaves it untouched.
            long head = WorkspaceContent.GetRepository(mWk.Info).GetBranch(WorkspaceStore.GetBranchName(mWk.Info)).Changeset;

            // Cancel means the success callback never runs, so -1 comes back.
            Assert.Equal(-1, Checkin(GetChanges(), GluonGui.Dialog.Result.Cancel));
            Assert.Equal(head, WorkspaceContent.GetRepository(mWk.Info).GetBranch(WorkspaceStore.GetBranchName(mWk.Info)).Changeset);
        }

        [Fact]
        public void AGluonShelveKeepsTheSelectedChangesAndUndoesThemWhenConfiguredSo()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("a.txt", "alpha shelved");
            // After shelving, the shelved changes are undone in the workspace.
            PlasticGuiConfig.Get().Configuration.ShelvingUndoBehavior = UndoShelveBehavior.UndoChanges;

            long shelve = Checkin(GetChanges(), GluonGui.Dialog.Result.Ok, true);

            // The callback gets a negative id for a shelve, which GetShelve accepts.
            Assert.True(shelve < 0);
            Assert.Equal("alpha shelved", Encoding.UTF8.GetString(
                WorkspaceContent.GetRepository(mWk.Info).GetShelve(shelve).Contents["/a.txt"]));
            Assert.Equal("alpha", mWk.Read("a.txt"));
        }

        /// <summary>
        /// Checks in or shelves the changes and returns the id passed to the success callback, or
        /// -1 if it never ran. Show answers with conflictsAnswer, and any GUI message fails the
        /// test.
        /// </summary>
        long Checkin(List<ChangeInfo> changes, GluonGui.Dialog.Result conflictsAnswer, bool bShelve = false)
        {
            mConflictsDialog.Calls.Clear();
            mConflictsDialog.Answers["Show"] = conflictsAnswer;
            CallRecorder messages;
            long created = -1;

            new CheckinUIOperation(mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                CallRecorder.Create<GuiMessage.IGuiMessage>(out messages), mConflictsDialogView,
                Fake<GluonGui.WorkspaceWindow.Views.Checkin.Operations.DependenciesHandler.IDependenciesDialog>.Create(),
                Fake<CheckinUIOperation.ICheckinView>.Create(), Fake<ICheckinProgress>.Create(), null, null)
                .Checkin(changes, new List<ChangeInfo>(), "comment", false, bShelve, null, null, null,
                    (repSpec, changesetId) => created = changesetId);

            Assert.Empty(messages.Calls);
            return created;
        }

        /// <summary>
        /// Checks in one file directly on the workspace's branch through the server, so the branch
        /// head moves past the workspace.
        /// </summary>
        void CheckinOnHead(string serverPath, string text)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(mWk.Info));
            repository.Checkin(branch, "head", Environment.UserName,
                repository.GetTree(branch.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { serverPath, Encoding.UTF8.GetBytes(text) } });
        }

        /// <summary>
        /// Reads a path's content at a changeset as UTF-8; a path missing from that tree throws
        /// KeyNotFoundException.
        /// </summary>
        string GetContent(long changesetId, string serverPath)
        {
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            return Encoding.UTF8.GetString(repository.GetContent(
                repository.GetTree(changesetId).GetRevisionsByPath()[serverPath].Id));
        }

        List<ChangeInfo> GetChanges()
        {
            // Status is read from disk on every call, with moved-file matching on.
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
        readonly CheckinUIOperation.ICheckinConflictsDialog mConflictsDialogView;
        readonly CallRecorder mConflictsDialog;
    }
}

/*
 * Tests PendingChangesOperations against a real workspace, with the window, view switcher,
 * progress and update report faked. The view and the merge-view launcher are kept so that tests
 * can inspect the method names their fakes record in Calls. Every test rereads the pending changes
 * from disk through GetChanges, so assertions see the real workspace state after each operation.
 * Results come back through the callbacks each operation takes, which the tests capture into local
 * variables. The nested MatchesView answers the match prompt by choosing the best candidate.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Shares a collection so these tests never run in parallel with others using the same
    /// configuration folder.
    /// </summary>
    [Collection("ConfigFolder")]
    public class PendingChangesOperationsTests : IDisposable
    {
        public PendingChangesOperationsTests()
        {
            mWk = new TestWorkspace();
            mView = Fake<IPendingChangesView>.Create();
            mMergeViewLauncher = Fake<IMergeViewLauncher>.Create();
            // The five trailing nulls are dependencies these operations are expected not to need.
            mOperations = new PendingChangesOperations(
                mWk.Info,
                Fake<IWorkspaceWindow>.Create(),
                Fake<IViewSwitcher>.Create(),
                mMergeViewLauncher,
                mView,
                Fake<IProgressControls>.Create(),
                Fake<IUpdateReport>.Create(),
                null, null, null, null, null);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        /// <summary>
        /// Covers a first checkin of new files in a new folder and a second checkin that edits one
        /// file and deletes the other.
        /// </summary>
        [Fact]
        public void CheckinMakesAChangesetWithTheWorkspaceContent()
        {
            mWk.Write("a.txt", "alpha");
            Directory.CreateDirectory(mWk.GetPath("src"));
            mWk.Write("src/b.txt", "beta");

            // Stays -1 unless the success callback runs with the new changeset id.
            long created = -1;
            mOperations.Checkin(GetChanges(), new List<ChangeInfo>(), "first files", null, null,
                (repSpec, changesetId) => created = changesetId);

            // The first checkin in the new workspace is expected to create changeset 1, and the
            // second one creates changeset 2.
            Assert.Equal(1, created);
            Assert.Empty(GetChanges());
            ChangesetInfo changeset = mWk.Api.GetChangesetInfoFromId(mWk.RepSpec, created);
            Assert.Equal("first files", changeset.Comment);
            // The new changeset becomes the head of the main branch.
            Assert.Equal(created, mWk.Api.GetMainBranch(mWk.RepSpec).Changeset);
            // A successful checkin makes the view clear its comment box.
            Assert.Contains("ClearComments", Fake<IPendingChangesView>.Of(mView).Calls);
            // The comment is saved as a recent comment under the view's key and the workspace id;
            // the list is read with a limit of 10.
            Assert.Equal(new List<string> { "first files" }, RecentCommentsSettings.GetRecentComments(
                PlasticGuiConfig.GetConfigFile(), "PendingChangesView", mWk.Info.Id, 10));

            mWk.Write("a.txt", "alpha 2");
            File.Delete(mWk.GetPath("src/b.txt"));
            mOperations.Checkin(GetChanges(), new List<ChangeInfo>(), "second", null, null,
                (repSpec, changesetId) => created = changesetId);

            Assert.Equal(2, created);
            Assert.Empty(GetChanges());
        }

        [Fact]
        public void CheckinToADifferentBranchMovesThePendingChangesThereAndChecksThemIn()
        {
            // Changeset from which the task branch is created, used later to show that main did
            // not move.
            long first = mWk.CheckinFiles("a.txt=alpha");
            Codice.CM.Server.RepositoryData repository = Codice.CM.WorkspaceServer.WorkspaceContent.GetRepository(mWk.Info);
            BranchInfo task = repository.CreateBranch("/main/task", first, string.Empty, Environment.UserName);
            mWk.Write("a.txt", "mine");

            long created = -1;
            // MoveAndCheckin switches the workspace to the target branch, carries the edit along
            // and checks it in there.
            mOperations.CheckinChangesToADifferentBranch(MoveChangesMode.MoveAndCheckin, task, GetChanges(),
                new List<ChangeInfo>(), "moved", null, null, (repSpec, changesetId) => created = changesetId);

            Assert.Equal("/main/task", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Equal(created, repository.GetBranch("/main/task").Changeset);
            // Main still points at the original changeset, so the checkin went only to the task
            // branch.
            Assert.Equal(first, mWk.Api.GetMainBranch(mWk.RepSpec).Changeset);
            // The edited content is still on disk after the switch.
            Assert.Equal("mine", mWk.Read("a.txt"));
            Assert.Empty(GetChanges());
        }

        [Fact]
        public void UndoRestoresChangedDeletedAndMovedFiles()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta", "c.txt=gamma");
            mWk.Write("a.txt", "alpha changed");
            File.Delete(mWk.GetPath("b.txt"));
            File.Move(mWk.GetPath("c.txt"), mWk.GetPath("d.txt"));
            // Private file that the undo must leave in place.
            mWk.Write("private.txt", "mine");

            bool succeeded = false;
            // Passes every change except the private file, so only the edit, the delete and the
            // move are undone.
            mOperations.Undo(GetChanges().FindAll(c => !c.Path.EndsWith("private.txt")),
                new List<ChangeInfo>(), 0, false, null, () => succeeded = true);

            Assert.True(succeeded);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("beta", mWk.Read("b.txt"));
            Assert.Equal("gamma", mWk.Read("c.txt"));
            // Undoing the move returns c.txt to its old name, so d.txt is gone.
            Assert.False(File.Exists(mWk.GetPath("d.txt")));
            // Only the private file is still reported as a change.
            Assert.Equal("private.txt", Path.GetFileName(Assert.Single(GetChanges()).Path));
        }

        [Fact]
        public void UndoUnchangedUndoesOnlyTheCheckoutsWithTheLoadedContent()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            // Both files are checked out, but only b.txt is then edited.
            Plastic.API.Checkout(mWk.Info, new[] { mWk.GetPath("a.txt"), mWk.GetPath("b.txt") });
            mWk.Write("b.txt", "beta edited");
            // Before the undo, a.txt is only checked out and b.txt is checked out and changed.
            Assert.Equal(new List<string> { "a.txt " + ChangeTypes.CheckedOut,
                "b.txt " + (ChangeTypes.CheckedOut | ChangeTypes.Changed) }, GetChanges().ConvertAll(mWk.Describe));

            bool succeeded = false;
            // Undo-unchanged reverts only checkouts whose content matches the loaded revision, so
            // a.txt is released and b.txt stays.
            mOperations.UndoUnchanged(GetChanges(), null, () => succeeded = true);

            Assert.True(succeeded);
            Assert.Equal("b.txt " + (ChangeTypes.CheckedOut | ChangeTypes.Changed),
                mWk.Describe(Assert.Single(GetChanges())));
            Assert.Equal("beta edited", mWk.Read("b.txt"));

            // Checking in what is left confirms that b.txt is still a valid pending change.
            mOperations.Checkin(GetChanges(), new List<ChangeInfo>(), "edited", null, null, null);
            Assert.Empty(GetChanges());
        }

        [Fact]
        public void ShelveStoresTheChangesAndUndoesThem()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("a.txt", "alpha shelved");
            // The configured undo behaviour makes the shelve revert the workspace after storing
            // the changes.
            PlasticGuiConfig.Get().Configuration.ShelvingUndoBehavior = UndoShelveBehavior.UndoChanges;

            long shelveId = 0;
            mOperations.Shelve(GetChanges(), new List<ChangeInfo>(), "for later", null, null, null,
                (repSpec, id) => shelveId = id);

            // Shelve ids are expected to be negative, unlike the positive changeset ids of the
            // checkin test.
            Assert.True(shelveId < 0);
            // The file is back to its checked-in content, so the shelve undid the edit.
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Empty(GetChanges());
        }

        [Fact]
        public void CheckinOfAnOutdatedWorkspaceAsksForAMerge()
        {
            mWk.CheckinFiles("a.txt=alpha");
            // Marks the workspace as loaded at changeset 0 while the branch head is newer, making
            // it out of date.
            Codice.CM.WorkspaceServer.WorkspaceContent.SetLoadedChangeset(mWk.Info, 0);
            mWk.Write("b.txt", "beta");

            bool succeeded = false;
            mOperations.Checkin(GetChanges(), new List<ChangeInfo>(), "late", null, null,
                (repSpec, changesetId) => succeeded = true);

            // The checkin must not report success for an out-of-date workspace.
            Assert.False(succeeded);
            // The operation asks for a merge from the branch through the merge-view launcher.
            Assert.Contains("MergeFrom", Fake<IMergeViewLauncher>.Of(mMergeViewLauncher).Calls);
        }

        [Fact]
        public void SearchMatchesTurnsAPrivateFileIntoAMoveOfADeletedOne()
        {
            // b.txt shares three of the four lines of a.txt: "one", "two" and "three" match,
            // "four" and "FOUR" differ.
            mWk.CheckinFiles("a.txt=one\ntwo\nthree\nfour");
            File.Delete(mWk.GetPath("a.txt"));
            mWk.Write("b.txt", "one\ntwo\nthree\nFOUR");
            List<ChangeInfo> changes = GetChanges();
            // The new b.txt is the only change of type Private; a.txt shows as deleted.
            ChangeInfo privateFile = changes.Find(c => c.ChangeTypes == ChangeTypes.Private);

            MatchesView view = new MatchesView();
            List<ChangeInfo> applied = null;
            new SearchMatchesOperation(mWk.Info, Fake<IWorkspaceWindow>.Create(), view,
                Fake<IProgressControls>.Create(), null, null, null)
                .SearchMatches(privateFile, changes, result => applied = result);

            // Three matching lines out of four give a similarity of 0.75, above the 0.5 threshold
            // MatchesView uses.
            Assert.Equal(0.75, view.Matches[0].SimilarityPerUnit);
            Assert.Single(applied);
            ChangeInfo moved = Assert.Single(GetChanges());
            // Accepting the match turns the delete and the private file into one move-with-changes
            // from a.txt.
            Assert.Equal("b.txt " + ChangeTypes.MovedChanged + " from a.txt", mWk.Describe(moved));

            mOperations.Checkin(GetChanges(), new List<ChangeInfo>(), "renamed", null, null, null);
            Assert.Empty(GetChanges());
        }

        /// <summary>
        /// View that answers the match prompt by running the real match search and choosing its
        /// first result; the other members do nothing.
        /// </summary>
        class MatchesView : IPendingChangesView
        {
            internal List<ChangeInfo> Matches;

            SearchMatchesData IPendingChangesView.AskForMatches(string changePath)
            {
                // 0.5 is the minimum similarity a candidate needs to be listed.
                Matches = Plastic.API.SearchMatches(
                    Plastic.API.GetWorkspaceFromPath(changePath), changePath, 0.5);

                SearchMatchesData result = new SearchMatchesData();
                result.Result = true;
                // Takes the first candidate without checking the list length, so this throws if no
                // file is similar enough.
                result.SelectedChange = Matches[0];
                return result;
            }

            void IPendingChangesView.SetDefaultComment(string defaultComment) { }
            void IPendingChangesView.ClearComments() { }
            void IPendingChangesView.CleanLinkedTasks() { }
            void IPendingChangesView.CleanCheckedElements(List<ChangeInfo> checkedChanges) { }
            void IPendingChangesView.ClearChangesToCheck(List<string> changes) { }

            /// <summary>
            /// Always includes dependencies, so no operation is stopped by a dependency prompt.
            /// </summary>
            bool IPendingChangesView.IncludeDependencies(
                IList<ChangeDependencies> changesDependencies, string operation)
            {
                return true;
            }
        }

        /// <summary>
        /// Runs a fresh status with moved matching on, so renames found on disk are reported as
        /// moves.
        /// </summary>
        List<ChangeInfo> GetChanges()
        {
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
        readonly IPendingChangesView mView;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly PendingChangesOperations mOperations;
    }
}

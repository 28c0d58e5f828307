/*
 * Tests ChangesetOperations on a TestWorkspace created for each test and disposed afterwards, with
 * a recorder for the merge launcher. One test labels a changeset along with an xlinked repository.
 * It branches from an older changeset, moves a changeset onto that branch, switches to it and
 * checks how merges are routed. Two more tests check that a changeset in a pending merge, or the
 * working changeset with local changes, is refused with a message and left as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests in this collection do not run in parallel with each other.
    /// </summary>
    [Collection("ConfigFolder")]
    public class ChangesetOperationsTests : IDisposable
    {
        public ChangesetOperationsTests()
        {
            mWk = new TestWorkspace();
            mRepository = WorkspaceContent.GetRepository(mWk.Info);
            mOperations = new ChangesetOperations(
                mWk.Info, Fake<IWorkspaceWindow>.Create(), Fake<IViewSwitcher>.Create(),
                CallRecorder.Create<IMergeViewLauncher>(out mLauncher), Fake<IProgressControls>.Create(),
                Fake<IUpdateReport>.Create(), Fake<IApplyShelveReport>.Create(),
                Fake<SwitchController.IContinueWithPendingChangesQuestionerBuilder>.Create(),
                null, null, null, null, null, null, null, null);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void ChangesetIsLabelledWithItsXlinksMovedToAnEmptyBranchAndSwitchedTo()
        {
            // Each "name=content" entry writes that file and checks it in; the returned value is
            // the new changeset id.
            long first = mWk.CheckinFiles("a.txt=alpha");
            ChangesetInfo second = mRepository.GetChangeset(mWk.CheckinFiles("b.txt=beta"));
            RepositorySpec lib = mWk.Api.CreateRepository(mWk.RepSpec.Server, "lib").GetRepSpec();
            // Labels the second changeset "v1", with an xlink into repository "lib" at its
            // changeset 0.
            ChangesetLabelData label = new ChangesetLabelData(mWk.RepSpec, "v1", second.ChangesetId, "release", true,
                new List<ClientXlink> { new ClientXlink { RepSpec = lib, ChangesetId = 0 } });
            label.Result = true;

            mOperations.LabelChangeset(label);

            Assert.Equal(second.ChangesetId, mRepository.GetLabel("v1").Changeset);
            // The label is also applied in the xlinked repository, on changeset 0.
            Assert.Equal(0, RepositoryServer.Get().GetRepository(lib.Server, lib.Name).GetLabel("v1").Changeset);

            BranchCreationData creation = new BranchCreationData(
                mWk.RepSpec, mRepository.GetBranch("/main"), first, "moved", string.Empty, null, false);
            creation.Result = true;
            mOperations.CreateBranch(creation, null, null);
            BranchInfo moved = mRepository.GetBranch("/main/moved");
            Assert.Equal(first, moved.Changeset);
            // Moving the head of main onto the new branch rolls main back to first. The workspace,
            // still on main, loses b.txt.
            mOperations.MoveChangeset(mWk.RepSpec, second, moved, null, null);

            Assert.Equal(first, mRepository.GetBranch("/main").Changeset);
            Assert.Equal(moved.Id, second.BranchId);
            Assert.False(File.Exists(mWk.GetPath("b.txt")));

            // Switching to second brings b.txt back and puts the workspace on /main/moved.
            mOperations.SwitchToChangeset(mWk.RepSpec, second, null, null);
            mOperations.CherryPickChangeset(mWk.RepSpec, second);
            mOperations.MergeChangeset(mWk.RepSpec, second);
            mOperations.SubtractiveChangesetInterval(mWk.RepSpec, mRepository.GetChangeset(first), second);

            Assert.Equal("beta", mWk.Read("b.txt"));
            Assert.Equal("/main/moved", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            // MergeFrom gets the merge type as its third argument; MergeFromInterval gets it as
            // its fourth.
            Assert.Equal(EnumMergeType.ChangesetCherryPick, mLauncher.CallsTo("MergeFrom")[0][2]);
            Assert.Equal(EnumMergeType.ChangesetMerge, mLauncher.CallsTo("MergeFrom")[1][2]);
            Assert.Equal(EnumMergeType.IntervalCherrypickSubtractiveMerge, mLauncher.CallsTo("MergeFromInterval")[0][3]);
        }

        [Fact]
        public void ChangesetOfAPendingMergeIsNotDeleted()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one");
            // A task branch off baseCset whose single changeset changes a.txt from "one" to "two".
            BranchInfo task = mRepository.CreateBranch("/main/task", baseCset, string.Empty, Environment.UserName);
            ChangesetInfo taskCset = mRepository.Checkin(task, "task", Environment.UserName,
                mRepository.GetTree(baseCset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/a.txt", Encoding.UTF8.GetBytes("two") } });
            // Merging the task branch into the workspace without a checkin leaves a pending merge
            // that involves taskCset.
            MergeController merge = new MergeController(mWk.Info, mWk.RepSpec, mRepository.GetBranch(task.Name),
                null, EnumMergeType.ChangesetMerge, false, new PlasticNotifier());
            merge.CalculateMerge(true, false, null, null, null);
            merge.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());
            CallRecorder guiMessage;
            GuiMessage.Initialize(CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            // Every question is answered Yes, so only the pending merge can stop the delete.
            guiMessage.Answers["ShowQuestion"] = true;

            mOperations.DeleteChangeset(mWk.RepSpec, taskCset, null, null);

            // The second argument of ShowMessage is the text shown.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.CantDeleteChangesetInPendingMerge),
                guiMessage.CallsTo("ShowMessage")[0][1]);
            // The changeset is still stored, as the same object.
            Assert.Same(taskCset, mRepository.GetChangeset(taskCset.ChangesetId));
        }

        [Fact]
        public void WorkingChangesetWithPendingChangesIsNeitherMovedNorDeleted()
        {
            long first = mWk.CheckinFiles("a.txt=alpha");
            ChangesetInfo second = mRepository.GetChangeset(mWk.CheckinFiles("a.txt=beta"));
            BranchInfo moved = mRepository.CreateBranch("/main/moved", first, string.Empty, Environment.UserName);
            // Editing a.txt leaves a pending change on the working changeset, second.
            mWk.Write("a.txt", "mine");
            CallRecorder guiMessage;
            GuiMessage.Initialize(CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            guiMessage.Answers["ShowQuestion"] = true;

            mOperations.MoveChangeset(mWk.RepSpec, second, moved, null, null);
            mOperations.DeleteChangeset(mWk.RepSpec, second, null, null);

            // Both operations are refused, each with its own message, in call order.
            Assert.Equal(new[] {
                PlasticLocalization.GetString(PlasticLocalization.Name.CannotMoveCsetWithPendingChanges),
                PlasticLocalization.GetString(PlasticLocalization.Name.CannotDeleteCsetWithPendingChanges) },
                guiMessage.CallsTo("ShowMessage").ConvertAll(arguments => (string)arguments[1]));
            // Main's head is still second, and the local edit is kept.
            Assert.Equal(second.ChangesetId, mRepository.GetBranch("/main").Changeset);
            Assert.Equal("mine", mWk.Read("a.txt"));
        }

        readonly TestWorkspace mWk;
        readonly RepositoryData mRepository;
        readonly ChangesetOperations mOperations;
        readonly CallRecorder mLauncher;
    }
}

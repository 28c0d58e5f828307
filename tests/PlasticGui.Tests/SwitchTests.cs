/*
 * Exercises switching a workspace between branches through SwitchToUIOperation (the Switch helper)
 * and SwitchController (BuildSwitchController), under each pending-changes policy that SetPolicy
 * stores in the client config. The constructor checks in a.txt=alpha and b.txt=beta as mFirst,
 * creates /main/task from it, points the workspace at task and checks in a.txt=task plus a new
 * c.txt. So /main holds alpha and beta, while task holds task, beta and new, and each test reads
 * the files on disk to see which branch and which local edits won. Fake<T> and CallRecorder build
 * interface implementations whose recorded calls the assertions read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, since they share the config folder that
    /// TestWorkspace and SetPolicy write into.
    /// </summary>
    [Collection("ConfigFolder")]
    public class SwitchTests : IDisposable
    {
        public SwitchTests()
        {
            mWk = new TestWorkspace();
            mRepository = WorkspaceContent.GetRepository(mWk.Info);

            mFirst = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mTask = mRepository.CreateBranch("/main/task", mFirst, string.Empty, Environment.UserName);
            // Setting the branch name makes the next checkin go to task instead of main.
            WorkspaceStore.SetBranchName(mWk.Info, mTask.Name);
            mWk.CheckinFiles("a.txt=task", "c.txt=new");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void SwitchWritesTheTargetTreeToTheWorkspace()
        {
            BranchInfo main = mRepository.GetBranch("/main");
            // The new main changeset keeps mFirst's revisions and adds the /src folder (the null
            // content entry) with d.txt inside it.
            mRepository.Checkin(main, "new folder", Environment.UserName,
                mRepository.GetTree(mFirst).GetRevisionsByPath(), new Dictionary<string, byte[]>
                {
                    { "/src/d.txt", Encoding.UTF8.GetBytes("delta") }, { "/src", null }
                });

            // The switch to main writes d.txt, restores alpha, deletes c.txt (which main lacks)
            // and lists c.txt among the updated items. It also moves the loaded changeset and
            // working branch to main.
            List<string> updated = Switch(main, null, null);

            Assert.Equal("delta", mWk.Read("src/d.txt"));
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.False(File.Exists(mWk.GetPath("c.txt")));
            Assert.Equal(main.Changeset, mWk.Api.GetLoadedChangeset(mWk.Info));
            Assert.Equal("/main", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Contains(mWk.GetPath("c.txt"), updated);

            // Switching back brings c.txt back and records task's GUID among the workspace's
            // recent branches in the GUI config.
            Switch(mRepository.GetBranch(mTask.Name), null, null);

            Assert.Equal("new", mWk.Read("c.txt"));
            Assert.Contains(mTask.GUID, RecentBranchesSettings.GetRecentBranches(
                PlasticGuiConfig.GetConfigFile(), mWk.Info.Id));
        }

        [Fact]
        public void BringChangesPolicyShelvesThePendingChangesAndAppliesThemAfterTheSwitch()
        {
            // The edit is to b.txt, which is the same on both branches, so the shelve reapplies
            // cleanly after the switch and is then removed.
            SetPolicy(UserAction.BringChanges);
            mWk.Write("b.txt", "mine");

            Switch(mRepository.GetBranch("/main"), new Questioner(true), null);

            Assert.Equal("mine", mWk.Read("b.txt"));
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("/main", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Empty(mRepository.GetShelves());
        }

        [Fact]
        public void SwitchControllerBringsTheShelvedChangesToTheBranch()
        {
            SetPolicy(UserAction.BringChanges);
            mWk.Write("b.txt", "mine");
            List<string> updated = null;

            // This is the same flow through SwitchController directly. It must also report the
            // updated items and leave no pending merge links behind.
            BuildSwitchController(null, null).SwitchToBranch(
                mWk.RepSpec, mRepository.GetBranch("/main"), null, updatedItems => updated = updatedItems);

            Assert.Equal("mine", mWk.Read("b.txt"));
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("/main", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Contains(mWk.GetPath("c.txt"), updated);
            Assert.Empty(mRepository.GetShelves());
            Assert.Empty(Codice.CM.WorkspaceServer.DataStore.Merge.PendingMergeLinks.Get(mWk.Info));
        }

        [Fact]
        public void ShelveConflictingWithTheSwitchedToBranchIsAskedAboutAndMergedInTheMergeView()
        {
            // a.txt differs between task and main, so applying the shelved "mine" conflicts. With
            // ResolveConflicts chosen, the merge view gets a cherry pick with one file conflict.
            // Meanwhile the disk shows main's alpha and the shelve is kept.
            SetPolicy(UserAction.BringChanges);
            mWk.Write("a.txt", "mine");
            CallRecorder questioner;
            CallRecorder launcher;
            IApplyShelveWithConflictsQuestioner applyQuestioner =
                CallRecorder.Create<IApplyShelveWithConflictsQuestioner>(out questioner);
            questioner.Answers["ApplyShelveWithConflicts"] = ApplyShelveWithConflictsAction.ResolveConflicts;

            BuildSwitchController(applyQuestioner, CallRecorder.Create<IMergeViewLauncher>(out launcher))
                .SwitchToBranch(mWk.RepSpec, mRepository.GetBranch("/main"), null, null);

            Assert.Equal("/main", questioner.CallsTo("ApplyShelveWithConflicts")[0][0]);
            object[] merge = launcher.CallsTo("FromCalculatedMerge")[0];
            Assert.Equal(EnumMergeType.ChangesetCherryPick, merge[2]);
            Assert.Single(((PlasticGui.WorkspaceWindow.Merge.CalculatedMergeResult)merge[3])
                .MergeResult.ResultConflicts.FileConflicts);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Single(mRepository.GetShelves());
        }

        [Fact]
        public void ConflictingShelveLeftAloneStaysShelved()
        {
            SetPolicy(UserAction.BringChanges);
            mWk.Write("a.txt", "mine");
            CallRecorder launcher;

            // No answer is set for the questioner here. The merge view isn't opened, main's alpha
            // is on disk and the single shelve still holds "mine".
            BuildSwitchController(CallRecorder.Create<IApplyShelveWithConflictsQuestioner>(out _),
                CallRecorder.Create<IMergeViewLauncher>(out launcher))
                .SwitchToBranch(mWk.RepSpec, mRepository.GetBranch("/main"), null, null);

            Assert.Empty(launcher.Calls);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("mine", Encoding.UTF8.GetString(Assert.Single(mRepository.GetShelves()).Contents["/a.txt"]));
        }

        [Fact]
        public void ShelvePolicyShelvesThePendingChangesAndSwitchesOnlyWhenAccepted()
        {
            SetPolicy(UserAction.Shelve);
            mWk.Write("a.txt", "mine");

            // When shelving is declined, nothing changes: the edit stays, the branch stays task
            // and no shelve is made.
            Switch(mRepository.GetBranch("/main"), new Questioner(false), null);

            Assert.Equal("mine", mWk.Read("a.txt"));
            Assert.Equal(mTask.Name, mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Empty(mRepository.GetShelves());

            // When shelving is accepted, the switch happens and the edit survives only in the
            // single shelve.
            Switch(mRepository.GetBranch("/main"), new Questioner(true), null);

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("/main", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Equal("mine", Encoding.UTF8.GetString(Assert.Single(mRepository.GetShelves()).Contents["/a.txt"]));
        }

        [Fact]
        public void PendingChangesRefuseTheSwitchWhenThePolicyAsks()
        {
            // No policy is set here, so the configured default applies. The switch is refused with
            // one ShowError even though the questioner would accept.
            mWk.Write("a.txt", "mine");
            GuiMessage.IGuiMessage guiMessage = Fake<GuiMessage.IGuiMessage>.Create();

            Switch(mRepository.GetBranch("/main"), new Questioner(true), guiMessage);

            Assert.Equal(new List<string> { "ShowError" }, Fake<GuiMessage.IGuiMessage>.Of(guiMessage).Calls);
            Assert.Equal("mine", mWk.Read("a.txt"));
            Assert.Equal(mTask.Name, mWk.Api.GetWorkingBranch(mWk.Info).Name);
        }

        [Fact]
        public void AskPolicyKeepsThePendingChangesOnDiskWhenTheUserContinues()
        {
            // Under Ask, the user continues without shelving. The branch changes and c.txt goes
            // away, but the edited a.txt stays on disk and no shelve is made.
            SetPolicy(UserAction.Ask);
            mWk.Write("a.txt", "mine");
            IContinueWithPendingChangesQuestioner continueQuestioner =
                CallRecorder.Create<IContinueWithPendingChangesQuestioner>(out CallRecorder questioner);
            questioner.Answers["ContinueWithPendingChanges"] = true;
            SwitchController.IContinueWithPendingChangesQuestionerBuilder continueBuilder =
                CallRecorder.Create<SwitchController.IContinueWithPendingChangesQuestionerBuilder>(out CallRecorder builder);
            // The builder's Get returns the questioner, whose ContinueWithPendingChanges answer is
            // true.
            builder.Answers["Get"] = continueQuestioner;

            new SwitchController(
                mWk.Info, Fake<IWorkspaceWindow>.Create(), Fake<IUpdateReport>.Create(),
                Fake<IApplyShelveReport>.Create(), continueBuilder, new Questioner(false),
                Fake<IApplyShelveWithConflictsQuestionerBuilder>.Create(), null, null, null, null, null)
                .SwitchToBranch(mWk.RepSpec, mRepository.GetBranch("/main"), null, null);

            Assert.Single(questioner.CallsTo("ContinueWithPendingChanges"));
            Assert.Equal("/main", mWk.Api.GetWorkingBranch(mWk.Info).Name);
            Assert.Equal("mine", mWk.Read("a.txt"));
            Assert.False(File.Exists(mWk.GetPath("c.txt")));
            Assert.Empty(mRepository.GetShelves());
        }

        [Fact]
        public void GluonBranchCreatedFromAChangesetIsSwitchedTo()
        {
            PlasticGui.WorkspaceWindow.QueryViews.Branches.BranchCreationData data =
                new PlasticGui.WorkspaceWindow.QueryViews.Branches.BranchCreationData(
                    mWk.RepSpec, mTask, mFirst, " fix ", "from the first changeset", null, true);
            data.Result = true;
            List<string> updated = null;

            CreateBranchOperation.CreateBranch(
                mWk.Info, data, new GluonGui.ViewHost(), null, null, Fake<GuiMessage.IGuiMessage>.Create(),
                Fake<IProgressControls>.Create(), Fake<IUpdateProgress>.Create(),
                Fake<PlasticGui.Gluon.IUpdateReport>.Create(),
                Fake<PlasticGui.Gluon.IWorkspaceStatusChangeListener>.Create(),
                null, null, null, null, updatedItems => updated = updatedItems);

            BranchInfo fix = mWk.Api.GetWorkingBranch(mWk.Info);
            Assert.Equal("/main/task/fix", fix.Name);
            Assert.Equal("from the first changeset", fix.Comment);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Contains(mWk.GetPath("c.txt"), updated);
        }

        /// <summary>
        /// Runs a switch through SwitchToUIOperation, using a fake GUI message when none is given.
        /// It returns the updated items from the completion callback, or null if the callback never
        /// ran.
        /// </summary>
        List<string> Switch(BranchInfo branch, Questioner questioner, GuiMessage.IGuiMessage guiMessage)
        {
            List<string> result = null;

            new SwitchToUIOperation().SwitchToBranch(
                mWk.Info, branch, new GluonGui.ViewHost(), null, null,
                guiMessage ?? Fake<GuiMessage.IGuiMessage>.Create(),
                Fake<IProgressControls>.Create(),
                Fake<IUpdateProgress>.Create(),
                Fake<PlasticGui.Gluon.IUpdateReport>.Create(),
                Fake<PlasticGui.Gluon.IWorkspaceStatusChangeListener>.Create(),
                questioner, null, null, null,
                updatedItems => result = updatedItems);

            return result;
        }

        /// <summary>
        /// The builder hands out applyQuestioner, which may be null, and the shelve questioner
        /// always accepts.
        /// </summary>
        SwitchController BuildSwitchController(
            IApplyShelveWithConflictsQuestioner applyQuestioner, IMergeViewLauncher launcher)
        {
            IApplyShelveWithConflictsQuestionerBuilder applyQuestionerBuilder =
                CallRecorder.Create<IApplyShelveWithConflictsQuestionerBuilder>(out CallRecorder builder);
            builder.Answers["Get"] = applyQuestioner;

            return new SwitchController(
                mWk.Info, Fake<IWorkspaceWindow>.Create(), Fake<IUpdateReport>.Create(),
                Fake<IApplyShelveReport>.Create(),
                Fake<SwitchController.IContinueWithPendingChangesQuestionerBuilder>.Create(),
                new Questioner(true), applyQuestionerBuilder,
                null, null, null, launcher, null);
        }

        /// <summary>
        /// Reads the client config, changes only the pending-changes-on-switch action and saves it
        /// back.
        /// </summary>
        static void SetPolicy(UserAction action)
        {
            ClientConfigData configData = ClientConfig.Get().GetClientConfigData();
            configData.SetPendingChangesOnSwitchAction(action);
            ClientConfig.Get().Save(configData);
        }

        /// <summary>
        /// Acts as its own builder, so Get returns this object, and it answers each shelve question
        /// with the fixed value given to the constructor.
        /// </summary>
        class Questioner : IShelvePendingChangesQuestionerBuilder, IShelvePendingChangesQuestioner
        {
            internal Questioner(bool answer)
            {
                mAnswer = answer;
            }

            IShelvePendingChangesQuestioner IShelvePendingChangesQuestionerBuilder.Get()
            {
                return this;
            }

            bool IShelvePendingChangesQuestioner.ShelvePendingChanges(string dstObjectName)
            {
                return mAnswer;
            }

            readonly bool mAnswer;
        }

        readonly TestWorkspace mWk;
        readonly RepositoryData mRepository;
        readonly long mFirst;
        readonly BranchInfo mTask;
    }
}

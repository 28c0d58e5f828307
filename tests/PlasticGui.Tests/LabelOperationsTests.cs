/*
 * Exercises LabelOperations against a real test workspace and its repository, with fakes for every
 * view and dialog hook and a CallRecorder for the merge view launcher, so merges can be checked by
 * their recorded arguments. The single test takes one label through its whole life in a fixed
 * order: create, switch, apply, rename, branch from, merge and delete. Each step depends on the
 * repository and workspace state that the step before left behind.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Labels;
using PlasticGui.WorkspaceWindow.Update;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Sharing the ConfigFolder xUnit collection keeps these tests from running in parallel with
    /// the other tests in that collection.
    /// </summary>
    [Collection("ConfigFolder")]
    public class LabelOperationsTests : IDisposable
    {
        public LabelOperationsTests()
        {
            mWk = new TestWorkspace();
            mRepository = WorkspaceContent.GetRepository(mWk.Info);
            mOperations = new LabelOperations(
                mWk.Info, Fake<IWorkspaceWindow>.Create(), CallRecorder.Create<IMergeViewLauncher>(out mLauncher),
                Fake<IQueryRefreshableView>.Create(), ViewType.LabelsView, Fake<IProgressControls>.Create(),
                Fake<IUpdateReport>.Create(), Fake<IApplyShelveReport>.Create(),
                Fake<SwitchController.IContinueWithPendingChangesQuestionerBuilder>.Create(),
                null, null, null, null, null, null);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void LabelIsCreatedSwitchedToAppliedRenamedBranchedFromAndDeleted()
        {
            long first = mWk.CheckinFiles("a.txt=alpha");
            long second = mWk.CheckinFiles("a.txt=beta");

            // v1 is created with the switch flag set, which is why the workspace then holds alpha
            // at changeset first, even though beta was checked in later; v2 only labels the second
            // changeset.
            CreateLabel("v1", first, true);
            CreateLabel("v2", second, false);

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal(first, mWk.Api.GetLoadedChangeset(mWk.Info));

            MarkerInfo v2 = mRepository.GetLabel("v2");
            // Applying v2 to the workspace labels the workspace's loaded changeset, so the marker
            // read above is expected to report first, not second.
            mOperations.ApplyLabelToWorkspace(mWk.RepSpec, v2);
            Assert.Equal(first, v2.Changeset);

            LabelRenameData rename = new LabelRenameData(mWk.RepSpec, v2, "v2.0");
            rename.Result = true;
            mOperations.RenameLabel(rename);

            // The hotfix branch starts under /main at v1's changeset, and the assertion below
            // checks that it does.
            BranchCreationData branch = new BranchCreationData(mWk.RepSpec, mRepository.GetBranch("/main"),
                mRepository.GetLabel("v1").Changeset, "hotfix", string.Empty, null, false);
            branch.Result = true;
            mOperations.CreateBranchFromLabel(branch, null, null);
            // MergeLabel only reaches the recorded launcher; the third argument of its first
            // MergeFrom call must be the label merge type.
            mOperations.MergeLabel(mWk.RepSpec, v2);

            Assert.Equal(first, mRepository.GetBranch("/main/hotfix").Changeset);
            Assert.Equal(EnumMergeType.LabelMerge, mLauncher.CallsTo("MergeFrom")[0][2]);

            // Deletion takes MarkerExtendedInfo objects, so the label is fetched by a find query
            // on its new name, which also proves the rename took effect.
            MarkerExtendedInfo found = (MarkerExtendedInfo)mWk.Api.FindQuery(
                mWk.RepSpec, "find label where name = 'v2.0'").Result[0][0];
            mOperations.DeleteLabel(
                new List<RepositorySpec> { mWk.RepSpec }, new List<MarkerExtendedInfo> { found });

            // Only the deleted label goes; v1 must survive.
            Assert.Null(mRepository.FindLabel("v2.0"));
            Assert.NotNull(mRepository.FindLabel("v1"));
        }

        /// <summary>
        /// Builds creation data with an empty comment and the given switch flag, sets Result to
        /// true and hands it to CreateLabel.
        /// </summary>
        void CreateLabel(string name, long changeset, bool bSwitchTo)
        {
            LabelCreationData creation = new LabelCreationData(
                mWk.RepSpec, changeset, name, string.Empty, bSwitchTo, false, null);
            creation.Result = true;
            mOperations.CreateLabel(creation, null, null);
        }

        readonly TestWorkspace mWk;
        readonly RepositoryData mRepository;
        readonly LabelOperations mOperations;
        readonly CallRecorder mLauncher;
    }
}

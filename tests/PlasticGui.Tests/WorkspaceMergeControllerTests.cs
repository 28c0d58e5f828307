using System;
using System.Collections.Generic;
using System.Text;

using Codice.Client.BaseCommands.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class WorkspaceMergeControllerTests : IDisposable
    {
        public WorkspaceMergeControllerTests()
        {
            mWk = new TestWorkspace();
            mRepository = WorkspaceContent.GetRepository(mWk.Info);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void BranchMergeWritesSourceChangesAndMergesBothSidesOfAFile()
        {
            long baseCset = mWk.CheckinFiles("a.txt=one\ntwo\nthree\n", "b.txt=bee");
            BranchInfo task = CheckinOnBranch(baseCset,
                "/a.txt=ONE\ntwo\nthree\n", "/b.txt=bee 2", "/d.txt=dee");
            mWk.CheckinFiles("a.txt=one\ntwo\nTHREE\n");

            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);

            MergeTreeResult result = controller.MergeResult.ResultConflicts;
            Assert.Equal("/a.txt", Assert.Single(result.FileConflicts).SrcDiff.Path);
            Assert.Equal("/b.txt", Assert.Single(result.FilesModifiedOnSource).SrcDiff.Path);
            Assert.Equal("/d.txt", Assert.Single(result.AddsToApply).Path);
            Assert.Equal(baseCset, controller.MergeResult.AncestorCsetIds[0]);

            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal("ONE\ntwo\nTHREE\n", mWk.Read("a.txt"));
            Assert.Equal("bee 2", mWk.Read("b.txt"));
            Assert.Equal("dee", mWk.Read("d.txt"));
            Assert.True(controller.HasMergeFinished());
            Assert.Equal(task.Changeset, Assert.Single(Assert.Single(
                mWk.Api.GetPendingMergeLinks(mWk.Info)).Value).SourceChangesetId);
        }

        [Fact]
        public void ChangesetCherryPickTakesOnlyThatChangesetsChanges()
        {
            long baseCset = mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            BranchInfo task = CheckinOnBranch(baseCset, "/a.txt=alpha 2");
            ChangesetInfo second = CheckinOn(task, "/b.txt=beta 2");

            MergeController controller = NewController(second, EnumMergeType.ChangesetCherryPick);
            controller.CalculateMerge(true, false, null, null, null);
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("beta 2", mWk.Read("b.txt"));
        }

        [Fact]
        public void AnAddOnBothSidesIsADirectoryConflictSolvedByKeepingTheSource()
        {
            long baseCset = mWk.CheckinFiles("a.txt=alpha");
            BranchInfo task = CheckinOnBranch(baseCset, "/n.txt=from task");
            mWk.CheckinFiles("n.txt=from main");

            MergeController controller = NewController(task, EnumMergeType.ChangesetMerge);
            controller.CalculateMerge(true, false, null, null, null);
            DirectoryConflict conflict = (DirectoryConflict)Assert.Single(
                controller.MergeResult.ResultConflicts.DirectoryConflicts);
            Assert.IsType<EvilTwinConflict>(conflict);
            Assert.False(controller.CanMerge() && controller.GetPendingDirectoryConflicts() == 0);

            controller.ResolveDirectoryConflict(new DirectoryConflictResolutionData(
                conflict, null, controller.GetRootMountPoint().Mount,
                DirectoryConflictResolveActions.KeepSrcChanges, null));

            Assert.Equal(0, controller.GetPendingDirectoryConflicts());
            controller.ProcessMerges(null, MergeContributorType.Both, null, new List<ItemError>());
            Assert.Equal("from task", mWk.Read("n.txt"));
        }

        MergeController NewController(ObjectInfo source, EnumMergeType mergeType)
        {
            return new MergeController(mWk.Info, mWk.RepSpec, source, null, mergeType, false, new PlasticNotifier());
        }

        BranchInfo CheckinOnBranch(long baseCset, params string[] files)
        {
            BranchInfo task = mRepository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            CheckinOn(task, files);
            return mRepository.GetBranch("/main/task");
        }

        ChangesetInfo CheckinOn(BranchInfo branch, params string[] files)
        {
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            foreach (string file in files)
                contents[file.Split('=')[0]] = Encoding.UTF8.GetBytes(file.Split('=')[1]);

            return mRepository.Checkin(mRepository.GetBranch(branch.Name), "task", Environment.UserName,
                mRepository.GetTree(mRepository.GetBranch(branch.Name).Changeset).GetRevisionsByPath(), contents);
        }

        readonly TestWorkspace mWk;
        readonly RepositoryData mRepository;
    }
}

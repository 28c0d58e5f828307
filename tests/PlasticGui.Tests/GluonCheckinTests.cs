using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.CM.Common;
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
            new UndoUIOperation(mWk.Info, new GluonGui.ViewHost(),
                Fake<GluonGui.WorkspaceWindow.Views.Checkin.Operations.DependenciesHandler.IDependenciesDialog>.Create(), Fake<IProgressControls>.Create(), null, null)
                .Undo(GetChanges().FindAll(c => c.Path.EndsWith("a.txt")), new List<ChangeInfo>(),
                    null, () => succeeded = true);

            Assert.True(succeeded);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("b.txt", Path.GetFileName(Assert.Single(GetChanges()).Path));
        }

        [Fact]
        public void ApplyingTheAutomaticShelveBringsTheChangesBackAndDeletesIt()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("a.txt", "alpha shelved");
            mWk.Api.ShelvePendingChangesBeforeSwitch(mWk.Info, null);
            Assert.Equal("alpha", mWk.Read("a.txt"));

            ChangesetInfo shelve = mWk.Api.GetShelvedChanges(mWk.Info).ShelvedChanges[0];
            ShelveOperations.ICheckinView checkinView = Fake<ShelveOperations.ICheckinView>.Create();

            ShelveOperations.ApplyPartialShelveset(mWk.Info, shelve,
                Fake<IRefreshView>.Create(), null, Fake<IRefreshableView>.Create(),
                Fake<IProgressControls>.Create(), checkinView,
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create(),
                Fake<IProgressOperationHandler>.Create(), Fake<PlasticGui.WorkspaceWindow.IShelvedChangesUpdater>.Create());

            Assert.Equal("alpha shelved", mWk.Read("a.txt"));
            Assert.Contains("OnShelvesetApplied", Fake<ShelveOperations.ICheckinView>.Of(checkinView).Calls);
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
            mWk.Write("a.txt", "alpha");
            CallRecorder tree;
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IExplorerTreeRefreshableView treeView =
                CallRecorder.Create<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IExplorerTreeRefreshableView>(out tree);

            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations.RenameOperation.Rename(
                mWk.Info, new GluonGui.ViewHost(), treeView, Fake<IProgressControls>.Create(), false, false,
                mWk.GetPath("a.txt"), mWk.GetPath("b.txt"), false, null, null, null, null, null);

            Assert.Equal("alpha", mWk.Read("b.txt"));
            Assert.False(File.Exists(mWk.GetPath("a.txt")));
            Assert.Equal(new List<string> { mWk.GetPath("b.txt") }, Assert.Single(tree.CallsTo("RefreshAndSelect"))[0]);
        }

        [Fact]
        public void GluonExplorerUpdateRefreshesTheModelAndAppendsTheReport()
        {
            CallRecorder model;
            CallRecorder report;
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation.IModelOperations operations =
                CallRecorder.Create<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation.IModelOperations>(out model);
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
            Assert.Empty(report.CallsTo("ShowUpdateReport"));
        }

        List<ChangeInfo> GetChanges()
        {
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
    }
}

/*
 * Checks how a configuration tree over a test workspace reports which items are loaded, and what
 * applying its checkbox state does on disk. The constructor checks in a.txt and b.txt through the
 * workspace and adds c.txt only on the server branch, so c.txt starts unloaded. LoadModel
 * refreshes a ConfigurationTreeModel whose tree is a call recorder kept in mTree. GetNode reads
 * the root passed to that recorder's single FillRoot call, so LoadModel has to run before any
 * GetNode. Apply runs the apply operation with recorders for GUI messages and the update report,
 * and fails the test if any message was shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one at a time, so these workspace tests do not
    /// overlap with the other classes here that change the process-wide config folder variable.
    /// </summary>
    [Collection("ConfigFolder")]
    public class GluonConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own workspace with
        /// the same three files.
        /// </summary>
        public GluonConfigurationTests()
        {
            mWk = new TestWorkspace();
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            // c.txt goes straight into a new changeset on the branch without updating the
            // workspace, so it is not on disk and its node starts unchecked.
            CheckinOnHead("/c.txt", "gamma");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void ApplyingAConfigurationLoadsTheCheckedItemsAndUnloadsTheOthers()
        {
            ConfigurationTreeModel model = LoadModel();
            Assert.False(GetNode("c.txt").IsChecked);
            // Toggling flips the pending choice: b.txt goes from loaded to unload, and c.txt goes
            // from not loaded to load.
            model.Toggle(GetNode("b.txt"));
            model.Toggle(GetNode("c.txt"));

            CallRecorder report;
            IWorkspaceExplorerView explorerView = Fake<IWorkspaceExplorerView>.Create();
            Apply(model, explorerView, out report);

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.False(File.Exists(mWk.GetPath("b.txt")));
            Assert.Equal("gamma", mWk.Read("c.txt"));
            // After applying, the explorer view is told to leave configuration mode, and the
            // update report gets one AppendReport call whose first argument names the newly loaded
            // c.txt.
            Assert.Contains("ExitConfigurationMode", Fake<IWorkspaceExplorerView>.Of(explorerView).Calls);
            Assert.Contains(mWk.GetPath("c.txt"), (string)Assert.Single(report.CallsTo("AppendReport"))[0]);
            // Loading and unloading leave no pending changes, so the unloaded b.txt is not
            // reported as deleted.
            Assert.Empty(GetChanges());
        }

        [Fact]
        public void AnItemWithPendingChangesStaysLoaded()
        {
            // The local edit gives b.txt a pending change before the model is built.
            mWk.Write("b.txt", "beta changed");
            ConfigurationTreeModel model = LoadModel();
            model.Toggle(GetNode("b.txt"));

            // The toggle has no effect on an item with pending changes, so the item stays checked
            // and Apply keeps the edited content on disk.
            Assert.True(GetNode("b.txt").IsChecked);
            CallRecorder report;
            Apply(model, Fake<IWorkspaceExplorerView>.Create(), out report);
            Assert.Equal("beta changed", mWk.Read("b.txt"));
        }

        [Fact]
        public void NewItemsOfADirectoryLoadedWholeAreCheckedByDefault()
        {
            ConfigurationTreeModel model = LoadModel();
            // Once c.txt is loaded, every item at the root is loaded, which the test name calls a
            // directory loaded whole.
            model.Toggle(GetNode("c.txt"));
            CallRecorder report;
            Apply(model, Fake<IWorkspaceExplorerView>.Create(), out report);

            CheckinOnHead("/d.txt", "delta");
            // The new model's recorder replaces mTree, so GetNode now reads the refreshed root. In
            // that root, d.txt from the newer changeset is checked but not yet on disk.
            LoadModel();

            Assert.True(GetNode("d.txt").IsChecked);
            Assert.False(GetNode("d.txt").IsLoaded);
        }

        [Fact]
        public void TheItemColumnTellsWhatApplyingWillDo()
        {
            ConfigurationTreeModel model = LoadModel();
            model.Toggle(GetNode("b.txt"));
            model.Toggle(GetNode("c.txt"));

            // GetColumnText picks the column by its localized header text, so the test asks for
            // the column the same way. Unchanged items show the bare name, and toggled items get a
            // suffix naming the pending action.
            string itemColumn = PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn);
            Assert.Equal("a.txt", ConfigurationTreeInfoView.GetColumnText(GetNode("a.txt"), null, itemColumn));
            Assert.Equal("b.txt (unload)", ConfigurationTreeInfoView.GetColumnText(GetNode("b.txt"), null, itemColumn));
            Assert.Equal("c.txt (load)", ConfigurationTreeInfoView.GetColumnText(GetNode("c.txt"), null, itemColumn));
        }

        [Fact]
        public void SortingByStatusPutsTheLoadedItemsBeforeTheOutOfDateAndNotLoadedOnes()
        {
            // Updating a.txt on the server gives three statuses: b.txt is loaded and current,
            // a.txt is loaded but out of date, and c.txt is not loaded.
            CheckinOnHead("/a.txt", "alpha 2");
            LoadModel();
            // The list starts in the reverse of the expected order, so the sort has to move every
            // item.
            List<ConfigurationTreeNode> items = new List<ConfigurationTreeNode> {
                GetNode("c.txt"), GetNode("a.txt"), GetNode("b.txt") };

            items.Sort(new ConfigurationTreeComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn)));

            Assert.Equal(new[] { "b.txt", "a.txt", "c.txt" }, items.ConvertAll(item => item.Name).ToArray());
        }

        /// <summary>
        /// Each call builds a new model with a fresh tree recorder that overwrites mTree. Refresh
        /// is what fills the root through FillRoot.
        /// </summary>
        ConfigurationTreeModel LoadModel()
        {
            ConfigurationTreeModel model = new ConfigurationTreeModel(mWk.Info, Fake<IProgressControls>.Create(),
                CallRecorder.Create<ConfigurationTreeModel.IConfigurationTree>(out mTree));
            model.Refresh(null, null);
            return model;
        }

        void Apply(ConfigurationTreeModel model, IWorkspaceExplorerView explorerView, out CallRecorder report)
        {
            CallRecorder messages;
            // GUI messages and the update report go to recorders so the caller can inspect them;
            // the last three arguments are null.
            ApplyConfigurationUIOperation.ApplyConfiguration(mWk.Info, new GluonGui.ViewHost(), model, explorerView,
                Fake<IProgressControls>.Create(), CallRecorder.Create<GuiMessage.IGuiMessage>(out messages),
                Fake<IUpdateProgress>.Create(), CallRecorder.Create<PlasticGui.Gluon.IUpdateReport>(out report),
                null, null, null);
            // Any call on the message recorder fails the test, so an error or question shown
            // during apply is not silently ignored.
            Assert.Empty(messages.Calls);
        }

        ConfigurationTreeNode GetNode(string name)
        {
            // Assert.Single fails if the current recorder saw more than one FillRoot call; the
            // first argument of that call is the filled root node.
            ConfigurationTreeNode root = (ConfigurationTreeNode)Assert.Single(mTree.CallsTo("FillRoot"))[0];
            // Find returns null when no child has the name, and callers then fail on the null
            // node.
            return root.Children.Find(node => node.Name == name);
        }

        void CheckinOnHead(string serverPath, string text)
        {
            // The changeset is made directly in the repository. Its base is the tree of the
            // branch's current changeset, with the given path set to the UTF-8 text, and the
            // workspace on disk is left untouched.
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            BranchInfo branch = repository.GetBranch(WorkspaceStore.GetBranchName(mWk.Info));
            repository.Checkin(branch, "head", Environment.UserName,
                repository.GetTree(branch.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { serverPath, Encoding.UTF8.GetBytes(text) } });
        }

        List<ChangeInfo> GetChanges()
        {
            // Status uses the moved-matching options, so files that moved can be matched and
            // reported as moves.
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
        /// <summary>
        /// Holds the recorder from the latest LoadModel call, which GetNode reads.
        /// </summary>
        CallRecorder mTree;
    }
}

/*
 * Exercises the workspace explorer model and its operations against a fresh test workspace that
 * holds a checked-in a.txt. Each test drives an operation with a ViewHost, fake progress controls,
 * and call recorders in place of views and dialogs, setting the recorders' answers to questions in
 * advance. It then checks the files on disk, the pending changes from GetChanges, and the calls
 * the views received. NewModel builds and refreshes an ExplorerTreeModel, and Select wraps one of
 * its root children with its full path. GetMenu computes the workspace status first, then derives
 * the context-menu operations for that selection.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Shares the collection with the other test classes, so xUnit does not run their tests
    /// alongside these.
    /// </summary>
    [Collection("ConfigFolder")]
    public class GluonExplorerTests : IDisposable
    {
        public GluonExplorerTests()
        {
            mWk = new TestWorkspace();
            // Every test starts from one loaded file, a.txt, whose content is alpha.
            mWk.CheckinFiles("a.txt=alpha");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void TheExplorerModelListsTheLoadedAndPrivateItemsUnlessPrivateOnesAreHidden()
        {
            // new.txt exists only on disk, so it is a private item.
            mWk.Write("new.txt", "private");
            CallRecorder tree;
            ExplorerTreeModel model = NewModel(false, out tree);

            Assert.Single(tree.CallsTo("FillRoot"));
            // Read decodes the repository content of the node's revision, which shows that the
            // node points at the checked-in a.txt.
            Assert.Equal("alpha", Read(model.GetChild(mWk.Info.ClientPath, "a.txt")));
            Assert.IsType<PrivateConfigurationTreeNode>(model.GetChild(mWk.Info.ClientPath, "new.txt"));

            // A model built with private items hidden still lists a.txt, but returns null for
            // new.txt.
            model = NewModel(true, out tree);
            Assert.NotNull(model.GetChild(mWk.Info.ClientPath, "a.txt"));
            Assert.Null(model.GetChild(mWk.Info.ClientPath, "new.txt"));
        }

        [Fact]
        public void PastingCutItemsMovesThemIntoTheDirectory()
        {
            Directory.CreateDirectory(mWk.GetPath("dest"));
            // Cut records the paths in static state that Paste reads; the test later checks that
            // the state is cleared.
            MoveOperation.Cut(new List<string> { mWk.GetPath("a.txt") });
            CallRecorder treeView;

            MoveOperation.Paste(mWk.Info, new GluonGui.ViewHost(),
                CallRecorder.Create<IExplorerTreeRefreshableView>(out treeView), Fake<IProgressControls>.Create(),
                mWk.GetPath("dest"), null, null, null, null, null);

            Assert.Equal("alpha", mWk.Read("dest/a.txt"));
            Assert.False(File.Exists(mWk.GetPath("a.txt")));
            Assert.False(MoveOperation.HasCutItems);
            // The tree view is asked once to refresh and select the moved file at its new path.
            Assert.Equal(new List<string> { mWk.GetPath("dest/a.txt") },
                Assert.Single(treeView.CallsTo("RefreshAndSelect"))[0]);
            // Status matches the move, so the change shows as a single MovedChanged entry that
            // carries the old path.
            Assert.Equal("dest/a.txt MovedChanged from a.txt", mWk.Describe(Assert.Single(GetChanges())));
        }

        [Fact]
        public void ExplorerSettingsAreKeptForEachWorkspace()
        {
            // otherWorkspace is a fresh id with nothing saved under it.
            Guid otherWorkspace = Guid.NewGuid();
            // Settings are stored in the named file, keyed by workspace id. The saved paths do not
            // have to exist on disk.
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.WorkspaceExplorerSettings.SaveExpandedPaths(
                "gluon.conf", mWk.Info.Id, new List<string> { mWk.GetPath("dest"), mWk.GetPath("src") });
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.WorkspaceExplorerSettings.SaveScrollYPosition(
                "gluon.conf", mWk.Info.Id, 12.5);

            Assert.Equal(new List<string> { mWk.GetPath("dest"), mWk.GetPath("src") },
                GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.WorkspaceExplorerSettings.GetExpandedPaths(
                    "gluon.conf", mWk.Info.Id));
            Assert.Equal(12.5, GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.WorkspaceExplorerSettings
                .GetScrollYPosition("gluon.conf", mWk.Info.Id));
            // An id with no saved scroll position reads back as 0.
            Assert.Equal(0, GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.WorkspaceExplorerSettings
                .GetScrollYPosition("gluon.conf", otherWorkspace));
        }

        [Fact]
        public void IgnoringByExtensionWritesOneRuleForTheSelectedFiles()
        {
            CallRecorder dialog;
            AddFilesFilterPatternsOperation.IConfirmFilterDialog dialogView =
                CallRecorder.Create<AddFilesFilterPatternsOperation.IConfirmFilterDialog>(out dialog);
            // The recorder answers Confirm with true and GetRules with the rule list, so the
            // dialog accepts without user input.
            dialog.Answers["Confirm"] = true;
            dialog.Answers["GetRules"] = new[] { "*.log" };
            IPendingChangesUpdater updater = Fake<IPendingChangesUpdater>.Create();

            // ByExtension turns both selected .log files into one extension rule. The test does
            // not create these files, so only their paths matter.
            AddFilesFilterPatternsOperation.Run(new GluonGui.ViewHost(),
                new List<string> { mWk.GetPath("build.log"), mWk.GetPath("out/test.log") }, FilterTypes.Ignored,
                PlasticGui.WorkspaceWindow.Items.FilterActions.ByExtension,
                PlasticGui.WorkspaceWindow.Items.FilterOperationType.Add, mWk.Info, dialogView, updater);

            Assert.Equal(new[] { "*.log" }, (string[])Assert.Single(dialog.CallsTo("Confirm"))[0]);
            // The rule lands in ignore.conf at the workspace root, one line per rule, and the
            // pending-changes updater receives Update.
            Assert.Equal(new[] { "*.log" }, File.ReadAllLines(mWk.GetPath("ignore.conf")));
            Assert.Contains("Update", Fake<IPendingChangesUpdater>.Of(updater).Calls);
        }

        [Fact]
        public void RemovingAPathFromTheIgnoredListKeepsTheOtherRules()
        {
            // ignore.conf starts with two rules, and the operation below removes by full path.
            File.WriteAllLines(mWk.GetPath("ignore.conf"), new[] { "/build.log", "*.tmp" });
            CallRecorder dialog;
            AddFilesFilterPatternsOperation.IConfirmFilterDialog dialogView =
                CallRecorder.Create<AddFilesFilterPatternsOperation.IConfirmFilterDialog>(out dialog);
            dialog.Answers["Confirm"] = true;
            dialog.Answers["GetRules"] = new[] { "/build.log" };

            // The updater is passed as null here, and the run still completes.
            AddFilesFilterPatternsOperation.Run(new GluonGui.ViewHost(),
                new List<string> { mWk.GetPath("build.log") }, FilterTypes.Ignored,
                PlasticGui.WorkspaceWindow.Items.FilterActions.ByFullPath,
                PlasticGui.WorkspaceWindow.Items.FilterOperationType.Remove, mWk.Info, dialogView, null);

            Assert.Equal(new[] { "/build.log" }, (string[])Assert.Single(dialog.CallsTo("Confirm"))[0]);
            // Only the matching rule is removed; the other line is kept as written.
            Assert.Equal(new[] { "*.tmp" }, File.ReadAllLines(mWk.GetPath("ignore.conf")));
        }

        [Fact]
        public void AddingADirectoryAddsThePrivateFilesUnderIt()
        {
            // src/b.txt is reached through its selected directory, while c.txt lies outside the
            // selection.
            Directory.CreateDirectory(mWk.GetPath("src"));
            mWk.Write("src/b.txt", "beta");
            mWk.Write("c.txt", "gamma");
            CallRecorder messages;
            bool bEnded = false;

            // The completion callback sets bEnded, so the assertion below shows that it ran by the
            // time Add returned.
            AddOperation.Add(mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                CallRecorder.Create<Codice.Client.Common.GuiMessage.IGuiMessage>(out messages),
                new[] { mWk.GetPath("src") }, true, null, null, () => bEnded = true);

            Assert.True(bEnded);
            Assert.Empty(messages.Calls);
            // Only the file under the selected directory becomes Added; c.txt stays Private.
            Assert.Equal(new List<string> { "c.txt Private", "src/b.txt Added" }, GetChanges().ConvertAll(mWk.Describe));
        }

        [Fact]
        public void UndoingTheChangesOfAChangedFileSelectedInTheExplorerBringsBackItsLoadedContent()
        {
            // Editing without a checkout makes a.txt changed but not checked out.
            mWk.Write("a.txt", "edited");
            List<ConfigurationTreeNodeWithFullPath> selection = Select("a.txt");
            IPendingChangesUpdater updater = Fake<IPendingChangesUpdater>.Create();

            // The menu therefore offers UndoChanges but not UndoCheckout.
            Assert.True(GetMenu(selection).HasFlag(ExplorerViewMenuOperations.UndoChanges));
            Assert.False(GetMenu(selection).HasFlag(ExplorerViewMenuOperations.UndoCheckout));

            // After the undo, the disk content matches the loaded revision again and the updater
            // receives Update.
            new UndoChangesOperation(mWk.Info, new GluonGui.ViewHost(), new RecordingProgressControls(),
                Fake<IUpdateProgress>.Create(), updater, null).UndoChanges(selection, false);

            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Contains("Update", Fake<IPendingChangesUpdater>.Of(updater).Calls);
        }

        [Fact]
        public void UndoingChangesIsAskedFirstAndAnsweringNoKeepsTheFile()
        {
            mWk.Write("a.txt", "edited");
            // A RecordingGuiMessage that answers false is installed globally, so the confirmation
            // question is answered no.
            GuiMessage.Initialize(new RecordingGuiMessage { Answer = false });
            RecordingProgressControls progress = new RecordingProgressControls();

            new UndoChangesOperation(mWk.Info, new GluonGui.ViewHost(), progress,
                Fake<IUpdateProgress>.Create(), null, null).UndoChanges(Select("a.txt"), false);

            Assert.Equal("edited", mWk.Read("a.txt"));
            // The declined question leaves the file unchanged and the progress controls not in
            // progress.
            Assert.False(progress.InProgress);
        }

        [Fact]
        public void APrivateFileSelectionOffersToAddItButNotToCheckItInOrUndoIt()
        {
            mWk.Write("new.txt", "private");

            // The selection comes from a model that shows private items, so new.txt has a node.
            ExplorerViewMenuOperations menu = GetMenu(Select("new.txt"));

            Assert.True(menu.HasFlag(ExplorerViewMenuOperations.Add));
            Assert.False(menu.HasFlag(ExplorerViewMenuOperations.Checkin));
            Assert.False(menu.HasFlag(ExplorerViewMenuOperations.UndoChanges));
            Assert.False(menu.HasFlag(ExplorerViewMenuOperations.Checkout));
        }

        /// <summary>
        /// Builds a fresh model with private items shown, so private files can be selected. It then
        /// pairs the named root child with its name and the workspace root path.
        /// </summary>
        List<ConfigurationTreeNodeWithFullPath> Select(string name)
        {
            CallRecorder tree;
            ExplorerTreeModel model = NewModel(false, out tree);
            return new List<ConfigurationTreeNodeWithFullPath> {
                new ConfigurationTreeNodeWithFullPath(
                    model.GetChild(mWk.Info.ClientPath, name), name, mWk.Info.ClientPath) };
        }

        ExplorerViewMenuOperations GetMenu(List<ConfigurationTreeNodeWithFullPath> selection)
        {
            // status is filled only by the callback; if UpdateStatusAndSize has not called it by
            // the time it returns, null is passed on.
            StatusLoader status = null;
            new CalculatedFieldsUpdater(mWk.Info).UpdateStatusAndSize(false, false, new FsReader(),
                (calculatedStatus, calculatedSizes) => status = calculatedStatus);

            // The menu flags come from the selection's group info, which combines the selected
            // nodes with the calculated status.
            return ExplorerViewMenuUpdater.GetAvailableMenuOperations(
                ExplorerTreeSelectedPathsGroupInfo.Get(mWk.Info, selection, status));
        }

        [Fact]
        public void CheckoutOfADirectoryOffersToSkipTheFilesLockedByOthers()
        {
            // Two files in art are checked in together. A lock rule for *.psd is then added, and
            // a.psd is locked under another user's SEID on /main.
            Directory.CreateDirectory(mWk.GetPath("art"));
            mWk.Write("art/a.psd", "a");
            mWk.Write("art/b.psd", "b");
            Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(mWk.Info, new[] { mWk.Info.ClientPath }, "art");
            Plastic.API.AddLockRule(mWk.RepSpec, "*.psd", false);
            Codice.CM.Server.RepositoryData repository = Codice.CM.WorkspaceServer.WorkspaceContent.GetRepository(mWk.Info);
            new Codice.CM.Server.LockHandler(mWk.RepSpec.Server).Lock(repository.Info.Id, "/art/a.psd",
                new Codice.CM.Common.SEID("maria"), repository.GetBranch("/main").Id, repository.GetBranch("/main").Id);
            CallRecorder messages;
            Codice.Client.Common.GuiMessage.IGuiMessage guiMessage =
                CallRecorder.Create<Codice.Client.Common.GuiMessage.IGuiMessage>(out messages);
            // Answering yes lets the checkout go on for the files that are not locked by someone
            // else.
            messages.Answers["ShowYesNoQuestion"] = true;

            CheckoutOperation.CheckoutRecursive(mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                guiMessage, new[] { mWk.GetPath("art") }, null, null, null);

            // The second argument of the question ends with the file locked by the other user and
            // that user's name.
            Assert.EndsWith("a.psd (locked by maria).", (string)Assert.Single(messages.CallsTo("ShowYesNoQuestion"))[1]);
            // Afterwards a.psd keeps its existing lock and b.psd is locked by the current user, so
            // only the free file was checked out.
            Assert.Equal(new[] { "/art/a.psd maria", "/art/b.psd " + Environment.UserName },
                Plastic.API.ListLocks(mWk.RepSpec).ConvertAll(l => l.CmPath + " " + l.SEIDData));
        }

        [Fact]
        public void DeleteFromDiskRemovesThePrivateFileAndLeavesTheControlledOneDeleted()
        {
            mWk.Write("new.txt", "private");
            CallRecorder messages;
            // The question with a checkbox is answered with its first button, through a recorder
            // installed globally.
            Codice.Client.Common.GuiMessage.Initialize(
                CallRecorder.Create<Codice.Client.Common.GuiMessage.IGuiMessage>(out messages));
            messages.Answers["ShowQuestionWithCheckBox"] = Codice.Client.Common.GuiMessage.GuiMessageResponseButton.Button1;

            // a.txt is passed in the first list and new.txt in the third; the second list is
            // empty.
            DeleteOperation.Delete(mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                new List<string> { mWk.GetPath("a.txt") }, new List<string>(), new List<string> { mWk.GetPath("new.txt") },
                null, null);

            Assert.False(File.Exists(mWk.GetPath("new.txt")));
            // The private file is gone from disk, and the controlled one remains as a locally
            // deleted change.
            Assert.Equal(new List<string> { "a.txt LocallyDeleted" }, GetChanges().ConvertAll(mWk.Describe));
        }

        [Fact]
        public void RenamingAControlledFileMovesItsMetaFileWithIt()
        {
            // a.txt.meta is checked in next to a.txt.
            mWk.CheckinFiles("a.txt.meta=guid");
            CallRecorder treeView;

            // Renaming a.txt to b.txt also moves a.txt.meta to b.txt.meta, and both show as moves
            // from their old names. The view selects only the renamed file.
            RenameOperation.Rename(mWk.Info, new GluonGui.ViewHost(),
                CallRecorder.Create<IExplorerTreeRefreshableView>(out treeView), Fake<IProgressControls>.Create(),
                true, false, mWk.GetPath("a.txt"), mWk.GetPath("b.txt"), true, null, null, null, null, null);

            Assert.Equal(new List<string> { "b.txt MovedChanged from a.txt", "b.txt.meta MovedChanged from a.txt.meta" },
                GetChanges().ConvertAll(mWk.Describe));
            Assert.Equal(new List<string> { mWk.GetPath("b.txt") },
                Assert.Single(treeView.CallsTo("RefreshAndSelect"))[0]);
        }

        [Fact]
        public void NewFileTakesAFreeNameAndIsSelectedInTheExplorer()
        {
            // a.txt already exists, so the free name is the original with " (1)" appended.
            string name = NewOperation.GetAvailableName(mWk.Info.ClientPath, "a.txt", false);
            CallRecorder treeView;
            IPendingChangesUpdater updater = Fake<IPendingChangesUpdater>.Create();

            // NewFile creates the file on disk as a private item, refreshes the tree view with the
            // file selected, and tells the updater to update.
            NewOperation.NewFile(new GluonGui.ViewHost(), CallRecorder.Create<IExplorerTreeRefreshableView>(out treeView),
                mWk.GetPath(name), null, null, null, updater);

            Assert.Equal("a.txt (1)", name);
            Assert.Equal(new List<string> { "a.txt (1) Private" }, GetChanges().ConvertAll(mWk.Describe));
            Assert.Equal(new List<string> { mWk.GetPath(name) }, Assert.Single(treeView.CallsTo("RefreshAndSelect"))[0]);
            Assert.Contains("Update", Fake<IPendingChangesUpdater>.Of(updater).Calls);
        }

        [Fact]
        public void UndoingACheckoutBringsBackTheLoadedContent()
        {
            // An explicit checkout followed by an edit leaves a.txt checked out and changed.
            Plastic.API.Checkout(mWk.Info, new[] { mWk.GetPath("a.txt") });
            mWk.Write("a.txt", "edited");
            bool bEnded = false;

            // Undoing the checkout restores the loaded content, leaves no pending changes, and
            // calls the completion callback.
            UndoCheckoutOperation.UndoCheckout(mWk.Info, new GluonGui.ViewHost(), Fake<IProgressControls>.Create(),
                new[] { mWk.GetPath("a.txt") }, false, null, null, () => bEnded = true);

            Assert.True(bEnded);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Empty(GetChanges());
        }

        /// <summary>
        /// Refresh fills the model and reports the root through FillRoot. bArePrivateItemsHidden
        /// decides whether disk-only files get nodes.
        /// </summary>
        ExplorerTreeModel NewModel(bool bArePrivateItemsHidden, out CallRecorder tree)
        {
            ExplorerTreeModel model = new ExplorerTreeModel(mWk.RepSpec, mWk.Info, Fake<IProgressControls>.Create(),
                CallRecorder.Create<ExplorerTreeModel.IExplorerTree>(out tree), null, bArePrivateItemsHidden, false);
            model.Refresh(false, null, null, null);
            return model;
        }

        string Read(ConfigurationTreeNode node)
        {
            // Reads the node's revision straight from the repository as UTF-8 text, independent of
            // the copy on disk.
            return System.Text.Encoding.UTF8.GetString(
                Codice.CM.WorkspaceServer.WorkspaceContent.GetRepository(mWk.Info).GetContent(node.RevInfo.Id));
        }

        List<ChangeInfo> GetChanges()
        {
            // Moved-matching options let renames and moves show up as MovedChanged entries.
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        /// <summary>
        /// Created for each test by the constructor and disposed after it.
        /// </summary>
        readonly TestWorkspace mWk;
    }
}

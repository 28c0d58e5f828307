/*
 * Tests which context menu entries and filter actions are offered for a selection. Each test
 * starts from a workspace where a.txt and b.txt are checked in, a.txt is then edited and new.cs is
 * added but never checked in. Selections are built from the workspace's pending changes, or from a
 * node of the browsed repository tree, and passed to the menu updaters. A changed file gets diff,
 * history and cloak entries, and a private file gets delete. A mix of changed and private files
 * keeps only the entries both share plus ignore. An already cloaked file offers to be removed from
 * the cloaked list.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow.BrowseRepository;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Open;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.PendingChanges.Changelists;
using GluonGui.WorkspaceWindow.Views.Checkin;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Shares the "ConfigFolder" collection, so these tests never run alongside other tests that
    /// change the config folder.
    /// </summary>
    [Collection("ConfigFolder")]
    public class SelectionMenusTests : IDisposable
    {
        public SelectionMenusTests()
        {
            mWk = new TestWorkspace();
            // Each argument is "path=content"; both files are checked in, and a.txt is then
            // rewritten so it shows as changed.
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.Write("a.txt", "alpha changed");
            // new.cs is never checked in, so status reports it as a private file.
            mWk.Write("new.cs", "new");
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void ChangedFileSelectionOffersItsDiffAndCloakMenus()
        {
            SelectedChangesGroupInfo info = SelectedChangesGroupInfo.BuildFromChangeInfos(
                mWk.Info.ClientPath, new List<ChangeInfo> { GetChange("a.txt") }, null);

            // A single changed file allows diffing against the workspace, annotate and history,
            // which the mixed selection below does not.
            Assert.Equal(
                PendingChangesMenuOperations.CopyFilePath | PendingChangesMenuOperations.DiffWorkspaceContent |
                PendingChangesMenuOperations.Annotate | PendingChangesMenuOperations.History |
                PendingChangesMenuOperations.ApplyLocalChanges | PendingChangesMenuOperations.UndoChanges,
                PendingChangesMenuUpdater.GetAvailableMenuOperations(info));
            FilterMenuActions actions = FilterMenuUpdater.GetMenuActions(info);
            Assert.Equal(FilterMenuOperations.Cloak | FilterMenuOperations.CloakByExtension |
                FilterMenuOperations.HideChanged | FilterMenuOperations.HideChangedByExtension, actions.Operations);
            // Filters use the file name, "*." plus its extension, and the path from the workspace
            // root with a leading slash.
            Assert.Equal(new[] { "a.txt", "*.txt", "/a.txt" },
                new[] { actions.FilterByName, actions.FilterByExtension, actions.FilterByFullPath });
            Assert.Equal(OpenMenuOperations.Open | OpenMenuOperations.OpenWith | OpenMenuOperations.OpenWithCustom |
                OpenMenuOperations.OpenInExplorer, GetOpenMenuOperations.ForPendingChangesView(info));
        }

        [Fact]
        public void MixedSelectionOnlyOffersIgnoringAndNoDiff()
        {
            SelectedChangesGroupInfo info = SelectedChangesGroupInfo.BuildFromChangeInfos(
                mWk.Info.ClientPath, new List<ChangeInfo> { GetChange("a.txt"), GetChange("new.cs") }, null);

            // With a changed file and a private file selected together, only the entries valid for
            // both remain, so no diff, annotate or history.
            Assert.Equal(PendingChangesMenuOperations.CopyFilePath | PendingChangesMenuOperations.ApplyLocalChanges |
                PendingChangesMenuOperations.UndoChanges, PendingChangesMenuUpdater.GetAvailableMenuOperations(info));
            FilterMenuActions actions = FilterMenuUpdater.GetMenuActions(info);
            Assert.Equal(FilterMenuOperations.Ignore | FilterMenuOperations.IgnoreByExtension, actions.Operations);
            // With more than one item, the filter entries show localized generic labels instead of
            // a name or extension.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.UsingItemName), actions.FilterByName);
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.UsingItemExtension),
                actions.FilterByExtension);
        }

        [Fact]
        public void OnlyAPrivateFileSelectionCanBeDeleted()
        {
            SelectedChangesGroupInfo info = SelectedChangesGroupInfo.BuildFromChangeInfos(
                mWk.Info.ClientPath, new List<ChangeInfo> { GetChange("new.cs") }, null);

            Assert.Equal(PendingChangesMenuOperations.CopyFilePath | PendingChangesMenuOperations.SearchMatches |
                PendingChangesMenuOperations.Delete, PendingChangesMenuUpdater.GetAvailableMenuOperations(info));
            Assert.Equal(CheckinViewMenuOperations.CopyFilePath | CheckinViewMenuOperations.Delete,
                CheckinViewMenuUpdater.GetAvailableMenuOperations(info));
            // An empty changelist list leaves no changelist entries.
            Assert.Equal(ChangelistMenuOperations.None, ChangelistMenuUpdater.GetAvailableMenuOperations(
                info, new List<ChangeListInfo>()));
        }

        [Fact]
        public void CloakedFileOfABrowsedTreeOffersToUncloakIt()
        {
            // A cloaked.conf listing "*.txt" is written at the workspace root, which makes a.txt
            // cloaked.
            mWk.Write("cloaked.conf", "*.txt");
            RevisionInfo revision = WorkspaceContent.GetLoadedTree(mWk.Info)["/a.txt"];
            SelectedBrowseRepositoryGroupInfo info = SelectedBrowseRepositoryGroupInfo.BuildFromSelection(
                new List<BrowseRepositoryTreeNode> { new BrowseRepositoryTreeNode(
                    new TreeNode("a.txt", revision), mWk.RepSpec, "a.txt", null) }, mWk.Info);

            Assert.Equal(BrowseRepositoryMenuOperations.SaveAs | BrowseRepositoryMenuOperations.DiffWithPrevious |
                BrowseRepositoryMenuOperations.ShowHistory, BrowseRepositoryMenuUpdater.GetAvailableMenuOperations(info));
            FilterMenuActions actions = FilterMenuUpdater.GetMenuActions(info);
            // Because a.txt is already cloaked, the cloak entry reads as removing it from the
            // cloaked list.
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.MenuRemoveFromCloakedList),
                actions.CloakedTitle);
            Assert.Equal("/a.txt", actions.FilterByFullPath);
            // Unlike the pending changes view, the browse view offers no entry to open the file in
            // the file explorer.
            Assert.Equal(OpenMenuOperations.Open | OpenMenuOperations.OpenWith | OpenMenuOperations.OpenWithCustom,
                GetOpenMenuOperations.ForBrowseRepositoryView(info));
        }

        /// <summary>
        /// Runs a fresh status on every call and matches changes by their full path, built from the
        /// workspace path; List.Find returns null when nothing matches.
        /// </summary>
        ChangeInfo GetChange(string relativePath)
        {
            List<ChangeInfo> changes = GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
            return changes.Find(change => change.Path == mWk.GetPath(relativePath));
        }

        readonly TestWorkspace mWk;
    }
}

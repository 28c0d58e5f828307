/*
 * Each test drives a static items operation against a fresh TestWorkspace, then checks the result
 * through GetChanges, the lock list, a reloaded items tree, or calls recorded on the items view.
 * Files are usually checked in first, so later operations act on controlled items. Answers to
 * dialogs and GUI questions are preset in a CallRecorder's Answers table before the operation asks
 * for them. The xlink test also writes a second repository directly through the server, and uses a
 * second workspace that updates in order to see the checked-in link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Commands;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Items.LockRules;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    // The items view operations on a workspace folder: add, checkout, delete, cut/paste and rename.
    [Collection("ConfigFolder")]
    public class ItemsOperationsTests : IDisposable
    {
        public ItemsOperationsTests()
        {
            mWk = new TestWorkspace();
            // The recorder keeps every call made on the items view proxy, so tests can check which
            // paths RefreshAndSelect received.
            mItemsView = CallRecorder.Create<IItemsRefreshableView>(out mItemsViewCalls);
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void AddPutsThePrivateItemsUnderControlAndChecksThemInThePendingChanges()
        {
            Directory.CreateDirectory(mWk.GetPath("src"));
            mWk.Write("src/a.txt", "alpha");
            CallRecorder pendingChangesView;

            // Adding the src folder also adds its private file, and both paths reach the pending
            // changes view's CheckChanges as its first argument.
            AddOperation.Run(mWk.Info, Fake<IWorkspaceWindow>.Create(), new RecordingProgressControls(), mItemsView,
                CallRecorder.Create<AddOperation.IShowDynamicPendingChangesView>(out pendingChangesView),
                new List<string> { mWk.GetPath("src") }, true, null, null, null, null);

            Assert.Equal(new List<string> { mWk.GetPath("src"), mWk.GetPath("src/a.txt") },
                pendingChangesView.CallsTo("CheckChanges")[0][0]);
            ChangeInfo added = Assert.Single(GetChanges());
            Assert.Equal(ChangeTypes.Added, added.ChangeTypes);
            Assert.Single(mItemsViewCalls.CallsTo("RefreshAndSelect"));
        }

        [Fact]
        public void AddLockRuleAndCheckoutAsksTheRuleOnlyForFilesNoRuleLocks()
        {
            // Both files match the *.psd rule that the dialog returns on the first checkout.
            mWk.CheckinFiles("art.psd=a", "more.psd=b");
            CallRecorder dialog;
            IGetLockRuleDataDialog dialogProxy = CallRecorder.Create<IGetLockRuleDataDialog>(out dialog);
            // Answers maps a method name to the value the recorded proxy returns; here
            // GetLockRuleData yields a *.psd rule.
            dialog.Answers["GetLockRuleData"] = new LockRuleData("*.psd", true);

            foreach (string file in new[] { "art.psd", "more.psd" })
            {
                CheckoutOperation.AddLockRuleAndCheckout(mWk.Info, Fake<IWorkspaceWindow>.Create(), mItemsView,
                    new RecordingProgressControls(), dialogProxy, new RecordingGuiMessage(), mWk.GetPath(file),
                    null, null, null);
            }

            // The dialog is asked only once, with art.psd's repository path. The rule it added
            // already covers more.psd, yet both files end up locked.
            Assert.Equal(new object[] { "/art.psd" }, Assert.Single(dialog.CallsTo("GetLockRuleData")));
            Assert.Equal(new[] { "/art.psd", "/more.psd" },
                Plastic.API.ListLocks(mWk.RepSpec).ConvertAll(lockInfo => lockInfo.CmPath));

            // Undoing the checkout of art.psd releases its lock and keeps the one on more.psd.
            UndoCheckoutOperation.UndoPaths(new List<string> { mWk.GetPath("art.psd") }, null);
            Assert.Equal("/more.psd", Assert.Single(Plastic.API.ListLocks(mWk.RepSpec)).CmPath);
        }

        [Fact]
        public void ItemsTreeListsTheWorkspaceItemsSortedWithTheirStatus()
        {
            Directory.CreateDirectory(mWk.GetPath("src"));
            mWk.Write("src/b.cs", "beta");
            mWk.Write("a.txt", "alpha");
            // After this checkin, a.txt is edited on disk, notes.md is private and src/b.cs is
            // checked out, giving one item of each status.
            Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(mWk.Info, new[] { mWk.Info.ClientPath }, "files");
            mWk.Write("a.txt", "alpha changed");
            mWk.Write("notes.md", "mine");
            Plastic.API.Checkout(mWk.Info, new[] { mWk.GetPath("src/b.cs") });

            LockStatusCache locks = new LockStatusCache();
            ExpandedTree tree = new ExpandedTree(mWk.Info, locks, null);
            tree.Reload();
            tree.Sort(PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn), false);

            // The expected order is not alphabetical: the private notes.md comes before the
            // controlled a.txt and src.
            Assert.Equal(new[] { "notes.md", "a.txt", "src" },
                tree.GetRootNode().GetChildren().ConvertAll(node => ExpandedTreeNode.GetName(node)));
            ExpandedTreeNode source = tree.GetNodeFromRelativePath(Path.Combine("src", "b.cs"));
            Assert.Equal(mWk.GetPath("src/b.cs"), tree.GetFullPath(source));
            // The folder holding the checked-out file shows Contains changes; each text is read
            // from the localized status column.
            Assert.Equal(new[] { "Changed on disk", "Private", "Contains changes", "Checked out" }, new[] { "a.txt", "notes.md", "src", "src/b.cs" }
                .Select(path => ExpandedTreeNode.GetColumnText(mWk.Info, tree.GetNodeFromRelativePath(path), locks,
                    PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))));

            // Add is offered for a selection of only the private item, and withdrawn once the
            // checked-out item joins the selection.
            ItemMenuOperations privateOperations = ItemsMenuUpdater.GetAvailableMenuOperations(
                tree.GetSelectedGroupInfo(new List<ExpandedTreeNode> { tree.GetNodeFromRelativePath("notes.md") }));
            ItemMenuOperations mixedOperations = ItemsMenuUpdater.GetAvailableMenuOperations(tree.GetSelectedGroupInfo(
                new List<ExpandedTreeNode> { tree.GetNodeFromRelativePath("notes.md"), source }));
            Assert.True(privateOperations.HasFlag(ItemMenuOperations.Add));
            Assert.False(mixedOperations.HasFlag(ItemMenuOperations.Add));
            // For a checked-out file the menu offers UndoCheckout and not Checkout.
            ItemMenuOperations checkedOutOperations = ItemsMenuUpdater.GetAvailableMenuOperations(
                tree.GetSelectedGroupInfo(new List<ExpandedTreeNode> { source }));
            Assert.True(checkedOutOperations.HasFlag(ItemMenuOperations.UndoCheckout));
            Assert.False(checkedOutOperations.HasFlag(ItemMenuOperations.Checkout));
        }

        [Fact]
        public void LockStatusCacheTellsTheLockedFilesAndTheirOwner()
        {
            // art.psd is checked out in a second workspace switched to a /main/task branch made
            // from head, so its lock belongs to that workspace.
            long head = mWk.CheckinFiles("art.psd=a", "code.cs=b");
            // The rule makes checkouts of *.psd take a lock; code.cs, checked out here, matches no
            // rule.
            Plastic.API.AddLockRule(mWk.RepSpec, "*.psd", false);
            WorkspaceInfo other = mWk.CreateOtherWorkspace("other");
            Plastic.API.SwitchToBranch(other, mWk.RepSpec, Plastic.API.MkBranch(mWk.RepSpec, "/main/task", head, ""),
                null, false);
            Plastic.API.Checkout(other, new[] { Path.Combine(other.ClientPath, "art.psd") });
            Plastic.API.Checkout(mWk.Info, new[] { mWk.GetPath("code.cs") });

            LockStatusCache cache = new LockStatusCache();
            cache.FillCache(mWk.Info);

            // The cache is filled once for mWk, then queried per item with that item's workspace
            // tree node and full path.
            LockStatus status = cache.GetLockStatus(
                Plastic.API.GetWorkspaceTree(mWk.Info, mWk.GetPath("art.psd")), mWk.GetPath("art.psd"));
            Assert.True(status.IsLocked);
            Assert.Equal(Plastic.API.GetUserName(mWk.RepSpec.Server,
                Codice.CM.Server.RepositoryServer.Get().GetCurrentUser()), status.LockOwnerName);
            // A checked-out file that no rule locks gets null, not an unlocked status.
            Assert.Null(cache.GetLockStatus(
                Plastic.API.GetWorkspaceTree(mWk.Info, mWk.GetPath("code.cs")), mWk.GetPath("code.cs")));
        }

        [Fact]
        public void DeleteRemovesPrivateItemsAndControlledOnesOnlyWhenDiskDeletionIsChosen()
        {
            mWk.CheckinFiles("a.txt=alpha");
            mWk.Write("private.txt", "mine");
            Directory.CreateDirectory(mWk.GetPath("build"));

            // The folder and the private file go in separate lists, and both are gone from disk
            // afterwards.
            DeleteOperation.Delete(Fake<IWorkspaceWindow>.Create(), new RecordingProgressControls(), mWk.Info,
                new List<string> { mWk.GetPath("build") }, new List<string> { mWk.GetPath("private.txt") },
                null, null, null, null);

            Assert.False(File.Exists(mWk.GetPath("private.txt")));
            Assert.False(Directory.Exists(mWk.GetPath("build")));

            CallRecorder guiMessage;
            // GuiMessage.Initialize installs the recorder globally, so the question
            // DeleteControlled raises is answered from Answers.
            GuiMessage.Initialize(CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            // Button2 keeps a.txt on disk. Button1, used next, deletes it locally, which leaves a
            // LocallyDeleted change and no error.
            guiMessage.Answers["ShowQuestionWithCheckBox"] = GuiMessage.GuiMessageResponseButton.Button2;
            DeleteControlled("a.txt");
            Assert.True(File.Exists(mWk.GetPath("a.txt")));

            guiMessage.Answers["ShowQuestionWithCheckBox"] = GuiMessage.GuiMessageResponseButton.Button1;
            DeleteControlled("a.txt");
            Assert.Equal(ChangeTypes.LocallyDeleted, Assert.Single(GetChanges()).ChangeTypes);
            Assert.Empty(guiMessage.CallsTo("ShowError"));
        }

        [Fact]
        public void DeleteKeepingTheItemOnDiskLeavesItsFileAsPrivate()
        {
            mWk.CheckinFiles("a.txt=alpha");
            CallRecorder guiMessage;
            GuiMessage.Initialize(CallRecorder.Create<GuiMessage.IGuiMessage>(out guiMessage));
            // Button3 removes the item from control but keeps its file.
            guiMessage.Answers["ShowQuestionWithCheckBox"] = GuiMessage.GuiMessageResponseButton.Button3;

            DeleteControlled("a.txt");

            Assert.Equal("alpha", mWk.Read("a.txt"));
            // Sorting makes the comparison independent of the order in which status returns the
            // Deleted and Private entries.
            Assert.Equal(new[] { ChangeTypes.Deleted, ChangeTypes.Private },
                GetChanges().ConvertAll(change => change.ChangeTypes).OrderBy(type => type));
        }

        [Fact]
        public void CutAndPasteMovesTheItemsIntoTheDirectory()
        {
            mWk.CheckinFiles("a.txt=alpha");
            Directory.CreateDirectory(mWk.GetPath("docs"));

            // Cut records the path in MoveOperation's static state. Paste into docs moves the file
            // and clears that state, as IsPathCut shows.
            MoveOperation.Cut(new List<string> { mWk.GetPath("a.txt") });
            MoveOperation.Paste(mWk.Info, Fake<IWorkspaceWindow>.Create(), mItemsView,
                new RecordingProgressControls(), mWk.GetPath("docs"), null, null, null);

            Assert.False(MoveOperation.IsPathCut(mWk.GetPath("a.txt")));
            Assert.Equal(new List<string> { mWk.GetPath("docs/a.txt") }, mItemsViewCalls.CallsTo("RefreshAndSelect")[0][0]);
            // The move is one change, with OldPath at the root and Path under docs.
            ChangeInfo moved = Assert.Single(GetChanges());
            Assert.Equal(mWk.GetPath("a.txt"), moved.OldPath);
            Assert.Equal(mWk.GetPath("docs/a.txt"), moved.Path);
        }

        [Fact]
        public void RenameMovesTheItemButANameAlreadyTakenIsRefused()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            RecordingGuiMessage guiMessage = new RecordingGuiMessage();
            GuiMessage.Initialize(guiMessage);

            // Renaming a.txt onto the existing b.txt reports one error and changes neither file
            // nor the status.
            RenameOperation.Rename(mWk.Info, Fake<IWorkspaceWindow>.Create(), mItemsView,
                new RecordingProgressControls(), true, false, mWk.GetPath("a.txt"), mWk.GetPath("b.txt"), false,
                null, null, null);

            Assert.Single(guiMessage.Errors);
            Assert.Equal("alpha", mWk.Read("a.txt"));
            Assert.Equal("beta", mWk.Read("b.txt"));
            Assert.Empty(GetChanges());

            RenameOperation.Rename(mWk.Info, Fake<IWorkspaceWindow>.Create(), mItemsView,
                new RecordingProgressControls(), true, false, mWk.GetPath("a.txt"), mWk.GetPath("c.txt"), false,
                null, null, null);

            Assert.Equal("c.txt MovedChanged from a.txt", mWk.Describe(Assert.Single(GetChanges())));
            // After the rename, the items view is refreshed with the new path selected.
            Assert.Equal(new List<string> { mWk.GetPath("c.txt") }, mItemsViewCalls.CallsTo("RefreshAndSelect")[0][0]);
        }

        [Fact]
        public void ChangingTheRevisionTypeToBinaryShowsInTheItemsViewAndOffersTextBack()
        {
            mWk.CheckinFiles("art.dat=a");

            // After the switch to Binary, the reloaded tree shows BinaryFile in the type column,
            // and the menu offers the text type back but not binary again.
            ChangeRevisionTypeOperation.Run(mWk.Info, mItemsView, new RecordingProgressControls(),
                EnumRevisionType.Binary, new List<string> { mWk.GetPath("art.dat") });

            ExpandedTree tree = new ExpandedTree(mWk.Info, new LockStatusCache(), null);
            tree.Reload();
            ExpandedTreeNode node = tree.GetNodeFromRelativePath("art.dat");
            Assert.Equal(PlasticLocalization.GetString(PlasticLocalization.Name.BinaryFile),
                ExpandedTreeNode.GetColumnText(mWk.Info, node, new LockStatusCache(),
                    PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn)));
            ItemMenuOperations operations = ItemsMenuUpdater.GetAvailableMenuOperations(
                tree.GetSelectedGroupInfo(new List<ExpandedTreeNode> { node }));
            Assert.True(operations.HasFlag(ItemMenuOperations.SetTxtRevisionType));
            Assert.False(operations.HasFlag(ItemMenuOperations.SetBinRevisionType));
            Assert.Equal(new List<string> { mWk.GetPath("art.dat") }, mItemsViewCalls.CallsTo("RefreshAndSelect")[0][0]);
        }

        [Fact]
        public void CreatingAnXlinkLoadsItsTargetEditingItChangesTheTargetAndItsCheckinLoadsElsewhere()
        {
            // The xlink target is a second repository on the same server; CheckinToLib writes its
            // changesets directly through RepositoryServer.
            RepositorySpec libSpec = mWk.Api.CreateRepository(mWk.RepSpec.Server, "lib").GetRepSpec();
            Codice.CM.Server.RepositoryData lib = Codice.CM.Server.RepositoryServer.Get().GetRepository(libSpec.Server, "lib");
            long first = CheckinToLib(lib, "v1");
            long second = CheckinToLib(lib, "v2");
            // The loaded changeset from before the xlink existed is used at the end to switch the
            // other workspace back to a tree without ext.
            long beforeXlink = mWk.Api.GetLoadedChangeset(mWk.Info);
            IItemsRefreshableView itemsView = Fake<IItemsRefreshableView>.Create();
            XLinkCmdImpl.XlinkParams xlinkParams = new XLinkCmdImpl.XlinkParams();
            xlinkParams.path = mWk.GetPath("ext");
            xlinkParams.repSpec = libSpec;
            xlinkParams.changesetId = first;

            XlinkOperations.CreateXlink(Fake<IWorkspaceWindow>.Create(), itemsView, xlinkParams, null);
            Assert.Equal("v1", mWk.Read("ext/lib.h"));

            xlinkParams.changesetId = second;
            // Editing the link to the second changeset reloads ext with v2, leaving one Added
            // xlink change that points at that changeset of lib.
            XlinkOperations.EditXlink(Fake<IWorkspaceWindow>.Create(), itemsView, xlinkParams, null);

            Assert.Equal("v2", mWk.Read("ext/lib.h"));
            ChangeInfo xlink = Assert.Single(GetChanges());
            Assert.Equal(new object[] { mWk.GetPath("ext"), ChangeTypes.Added, true, second, "lib" },
                new object[] { xlink.Path, xlink.ChangeTypes, xlink.IsXlink, xlink.ClientXLink.ChangesetId,
                    xlink.ClientXLink.RepSpec.Name });
            // Create and edit each refresh the items view once.
            Assert.Equal(2, Fake<IItemsRefreshableView>.Of(itemsView).Calls.Count(call => call == "RefreshAndSelect"));
            Assert.Single(mWk.Api.GetWorkspaceXLinks(mWk.Info));
            Assert.Equal("Xlink -> " + second + "@" + libSpec.ToDisplayString(),
                mWk.Api.GetXlinkTypeString(xlink.ClientXLink));

            // After the checkin, a new workspace updated to latest loads v2 through the link and
            // shows the same xlink type string in its type column.
            mWk.Api.CheckinPendingChanges(mWk.Info, "xlink");
            WorkspaceInfo other = mWk.CreateOtherWorkspace("other");
            mWk.Api.UpdateToLatest(other, UpdateFlags.None, null, null);

            // The checkin leaves mWk with no pending changes.
            Assert.Empty(GetChanges());
            Assert.Equal("v2", File.ReadAllText(Path.Combine(other.ClientPath, "ext", "lib.h")));
            ExpandedTree tree = new ExpandedTree(other, new LockStatusCache(), null);
            tree.Reload();
            Assert.Equal(mWk.Api.GetXlinkTypeString(xlink.ClientXLink), ExpandedTreeNode.GetColumnText(other,
                tree.GetNodeFromRelativePath("ext"), new LockStatusCache(),
                PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn)));

            // Editing the link to a third lib changeset is a pending change carrying the new id;
            // after checkin and update the other workspace has v3.
            xlinkParams.changesetId = CheckinToLib(lib, "v3");
            XlinkOperations.EditXlink(Fake<IWorkspaceWindow>.Create(), itemsView, xlinkParams, null);
            Assert.Equal(xlinkParams.changesetId, Assert.Single(GetChanges()).ClientXLink.ChangesetId);
            mWk.Api.CheckinPendingChanges(mWk.Info, "xlink edited");
            mWk.Api.UpdateToLatest(other, UpdateFlags.None, null, null);

            Assert.Equal("v3", File.ReadAllText(Path.Combine(other.ClientPath, "ext", "lib.h")));

            // Switching the other workspace back to the changeset from before the xlink removes
            // the ext folder.
            mWk.Api.SwitchToChangeset(other, mWk.RepSpec, mWk.Api.GetMainBranch(mWk.RepSpec),
                mWk.Api.GetChangesetInfoFromId(mWk.RepSpec, beforeXlink), null, false);

            Assert.False(Directory.Exists(Path.Combine(other.ClientPath, "ext")));
        }

        /// <summary>
        /// Checks in one changeset on lib's /main, starting from the revisions of the current head
        /// tree and writing /lib.h with the text as UTF-8; returns the new changeset id.
        /// </summary>
        static long CheckinToLib(Codice.CM.Server.RepositoryData lib, string text)
        {
            BranchInfo main = lib.GetBranch("/main");
            return lib.Checkin(main, text, Environment.UserName, lib.GetTree(main.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/lib.h", System.Text.Encoding.UTF8.GetBytes(text) } }).ChangesetId;
        }

        /// <summary>
        /// Deletes one controlled file through the overload that takes the items view; the tests
        /// preset the ShowQuestionWithCheckBox answer before calling it.
        /// </summary>
        void DeleteControlled(string file)
        {
            DeleteOperation.Delete(Fake<IWorkspaceWindow>.Create(), mItemsView, new RecordingProgressControls(),
                mWk.Info, new List<string> { mWk.GetPath(file) }, new List<string>(), new List<string>(),
                new List<string>(), null, null, null, null);
        }

        /// <summary>
        /// Status with moved matching, so a moved item can show as one change with OldPath, as the
        /// cut-and-paste test expects.
        /// </summary>
        List<ChangeInfo> GetChanges()
        {
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
        readonly IItemsRefreshableView mItemsView;
        readonly CallRecorder mItemsViewCalls;
    }
}

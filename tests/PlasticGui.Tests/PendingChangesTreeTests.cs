/*
 * Tests the pending-changes tree, changelists, the default comment header and comment storage
 * against a real workspace created for each test. The main test makes one change of each kind,
 * moves the edit to a new changelist, builds the tree and checks its changelist nodes, category
 * headers and checked-state handling. Changelists are created and moved through
 * ChangelistOperations with a view that counts refreshes. GetChanges rereads status from disk
 * before each step, so every tree and category count reflects the workspace at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.PendingChanges.Changelists;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class PendingChangesTreeTests : IDisposable
    {
        public PendingChangesTreeTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void TreeGroupsChangesByChangelistAndCategory()
        {
            mWk.CheckinFiles("a.txt=alpha", "b.txt=beta");
            mWk.Write("a.txt", "alpha changed");
            File.Delete(mWk.GetPath("b.txt"));
            Directory.CreateDirectory(mWk.GetPath("docs"));
            mWk.Write("docs/new.txt", "new");

            // ChangelistCreationData with Result set to true behaves as if the user confirmed the
            // new-changelist dialog.
            ChangeListInfo feature = new ChangeListInfo();
            feature.Name = "feature";
            ChangelistCreationData creation = new ChangelistCreationData(feature);
            creation.Result = true;
            RefreshableView view = new RefreshableView();
            ChangelistOperations.CreateNew(mWk.Info, view, creation);

            ChangelistOperations.MoveToChangelist(mWk.Info, view,
                GetChanges().FindAll(c => c.Path.EndsWith("a.txt")), "feature");
            // One refresh comes from creating the changelist and one from moving the change into
            // it.
            Assert.Equal(2, view.Refreshes);

            PendingChangesTree tree = BuildPendingChangesTree.FromChanges(mWk.Info, GetChanges(),
                new PendingChangesViewCheckedStateManager(), true, true, true);

            CategorizedChanges categorized = GetCategorizedChanges.ForChanges(GetChanges());
            // Counts are in the order added, deleted, changed and moved, and no move is detected
            // here.
            Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { categorized.Added.Count, categorized.Deleted.Count,
                categorized.Changed.Count, categorized.Moved.Count });

            List<IPendingChangesNode> nodes = tree.GetNodes();
            // Default comes first and user changelists come after it.
            ChangelistNode defaultNode = (ChangelistNode)nodes[0];
            ChangelistNode featureNode = (ChangelistNode)nodes[1];
            Assert.Equal("Default", defaultNode.ChangelistInfo.Name);
            Assert.Equal("feature", featureNode.ChangelistInfo.Name);

            List<PendingChangeCategory> categories = GetCategories(defaultNode);
            // Headers show checked over total; Default has no Changed category because the edited
            // a.txt now belongs to feature.
            Assert.Equal(
                new[] { "Deleted (1/1)", "Added (1/1)" },
                categories.ConvertAll(category => category.GetHeaderText()));
            Assert.Equal("Changed (1/1)", GetCategories(featureNode)[0].GetHeaderText());

            // The first child of the Added category is the new docs folder, which is not a changed
            // node.
            PendingChangeInfo docs = (PendingChangeInfo)System.Linq.Enumerable.First(((IPlasticTreeNode)categories[1]).GetChildren());
            Assert.Equal("docs", docs.GetItemString());
            Assert.False(docs.IsChangedNode());

            ((ICheckablePlasticTreeCategory)categories[0]).UpdateCheckedState(false);
            Assert.Equal("Deleted (0/1)", categories[0].GetHeaderText());

            List<ChangeInfo> checkedChanges;
            List<ChangeInfo> dependenciesCandidates;
            // The unchecked deleted b.txt is left out of the checked changes and returned as the
            // only dependency candidate.
            tree.GetCheckedChanges(false, out checkedChanges, out dependenciesCandidates);
            // Changes come in tree order: the Default changelist before feature.
            Assert.Equal(new[] { "new.txt", "a.txt" },
                checkedChanges.ConvertAll(c => Path.GetFileName(c.Path)));
            Assert.Equal("b.txt", Path.GetFileName(Assert.Single(dependenciesCandidates).Path));

            // When feature is the involved changelist, only Default is offered as a target.
            Assert.Equal(new[] { "Default" },
                GetTargetChangelists.ForInvolvedChangelists(mWk.Info, new List<ChangeListInfo> { feature }));
        }

        /// <summary>
        /// A persistent changelist survives with no changes; a non-persistent one is removed when
        /// the tree is rebuilt.
        /// </summary>
        [Fact]
        public void EmptyChangelistIsDroppedUnlessPersistent()
        {
            RefreshableView view = new RefreshableView();
            ChangelistOperations.CreateNew(mWk.Info, view, NewChangelist("kept", true));
            ChangelistOperations.CreateNew(mWk.Info, view, NewChangelist("dropped", false));

            BuildPendingChangesTree.FromChanges(mWk.Info, GetChanges(),
                new PendingChangesViewCheckedStateManager(), true, true, false);

            // The kept changelist is listed before Default and the dropped one is gone.
            Assert.Equal(new[] { "kept", "Default" },
                GetTargetChangelists.ForInvolvedChangelists(mWk.Info, null));

            RecordingProgressControls progress = new RecordingProgressControls();
            RecordingDialogCloser dialog = new RecordingDialogCloser();
            // A name already in use reports one error and leaves the dialog open; an unused name
            // closes it.
            ChangelistCreationValidation.Validation(mWk.Info, "kept", true, dialog, progress);
            Assert.Single(progress.Errors);
            Assert.False(dialog.Closed);
            ChangelistCreationValidation.Validation(mWk.Info, "other", true, dialog, progress);
            Assert.True(dialog.Closed);
        }

        [Fact]
        public void DefaultCommentHeaderNamesTheWorkingBranch()
        {
            // Setting the header mode to the branch name makes the header "/main: " for a
            // workspace on main.
            PlasticGuiConfig.Get().Configuration.HeaderCommentMode = "BranchName";

            Assert.Equal("/main: ", GetDefaultComment.GetHeaderStr(mWk.Info));

            // Comments are stored and read back by workspace id.
            PendingChangesCommentsStorage.SaveComment(mWk.Info.Id, "work in progress");
            Assert.Equal("work in progress", PendingChangesCommentsStorage.GetComment(mWk.Info.Id));
        }

        List<ChangeInfo> GetChanges()
        {
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        static ChangelistCreationData NewChangelist(string name, bool isPersistent)
        {
            ChangeListInfo info = new ChangeListInfo();
            info.Name = name;
            info.IsPersistent = isPersistent;
            ChangelistCreationData result = new ChangelistCreationData(info);
            result.Result = true;
            return result;
        }

        /// <summary>
        /// Casts every child, so a child that is not a category throws InvalidCastException.
        /// </summary>
        static List<PendingChangeCategory> GetCategories(ChangelistNode node)
        {
            List<PendingChangeCategory> result = new List<PendingChangeCategory>();
            foreach (IPlasticTreeNode child in ((IPlasticTreeNode)node).GetChildren())
                result.Add((PendingChangeCategory)child);
            return result;
        }

        /// <summary>
        /// Counts refresh calls so tests can tell how many times an operation refreshed the view.
        /// </summary>
        class RefreshableView : IRefreshableView
        {
            internal int Refreshes;

            void IRefreshableView.Refresh()
            {
                Refreshes++;
            }
        }

        readonly TestWorkspace mWk;
    }
}

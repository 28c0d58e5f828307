/*
 * Builds a real test workspace, checks in revisions of a file and drives the history features of
 * both GUIs against it: loading, sorting, filtering, saving, opening and reverting revisions, and
 * picking context menu entries. Each test gets a fresh TestWorkspace made in the constructor and
 * disposed after the test. Two checkins followed by a local edit leave a file with changesets 1
 * and 2 plus a pending change. Shared helpers read the pending changes from workspace status and
 * build a revision list through HistoryRetriever.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using GluonGui.WorkspaceWindow.Views.Details.History;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.History;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit does not run tests of the same collection at the same time, so tests sharing this
    /// collection name run one after another.
    /// </summary>
    [Collection("ConfigFolder")]
    public class HistoryTests : IDisposable
    {
        public HistoryTests()
        {
            mWk = new TestWorkspace();
        }

        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void HistoryOfAFileListsItsRevisionsThatCanBeSavedAndReverted()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two", "b.txt=other");
            mWk.Write("a.txt", "three");

            // Only a.txt has been edited since the last checkin, so it is the single change in the
            // status.
            ChangeInfo change = GetChanges()[0];
            HistoryView view = new HistoryView();
            // HistoryView below only records what the logic passes to UpdateData, so the
            // assertions read the loaded list, the loaded revision id and the working branch from
            // it.
            new HistoryViewLogic(mWk.Info, view, new RecordingProgressControls()).RefreshForItem(
                mWk.RepSpec, change.RevInfo.ItemId, new Codice.Utils.CancelToken());
            HistoryRevisionList history = view.List;
            Assert.Equal(change.RevInfo.Id, view.LoadedRevisionId);
            Assert.Equal("/main", view.WorkingBranch.Name);

            // Sorting on the changeset column with false puts changeset 2 ahead of 1, as the next
            // assertion shows.
            history.Sort(PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn), false);
            List<HistoryRevision> revisions = history.GetRevisions().ConvertAll(r => (HistoryRevision)r);
            Assert.Equal(new long[] { 2, 1 }, revisions.ConvertAll(r => r.ChangeSet));
            // Looking up by the text "1" returns the very same object as the changeset 1 entry of
            // the list.
            Assert.Same(revisions[1], history.GetRevision("1"));

            // Saving the older revision writes its content, "one", and not the workspace content
            // "three".
            string saved = Path.Combine(mWk.TempFolder, "saved.txt");
            PlasticGui.WorkspaceWindow.History.SaveRevisionOperation.SaveRevision(
                mWk.RepSpec, saved, revisions[1], Fake<IProgressControls>.Create());
            Assert.Equal("one", File.ReadAllText(saved));

            PlasticGui.WorkspaceWindow.Items.OpenOperation.IsUnitTesting = true;
            // A unique name keeps the opened file from clashing with other files in the shared
            // temp folder. The opened copy is named after the file with the changeset number
            // appended, so here it is name_1.txt.
            string name = "a" + Guid.NewGuid().ToString("N");
            PlasticGui.WorkspaceWindow.History.OpenRevisionOperation.Open(
                mWk.RepSpec, name + ".txt", new List<HistoryRevision> { revisions[1] });
            string opened = Path.Combine(Path.GetTempPath(), name + "_1.txt");
            Assert.Equal("one", File.ReadAllText(opened));
            File.Delete(opened);

            // Reverting writes the older content into a.txt, and the file stays a single pending
            // change of type Changed.
            PlasticGui.WorkspaceWindow.History.RevertOperation.RevertToThisRevision(
                mWk.Info, Fake<IProgressControls>.Create(),
                Fake<IWorkspaceWindow>.Create(), mWk.RepSpec, revisions[1], mWk.GetPath("a.txt"),
                null, null, null, null);
            Assert.Equal("one", mWk.Read("a.txt"));
            Assert.Equal(ChangeTypes.Changed, Assert.Single(GetChanges()).ChangeTypes);
        }

        [Fact]
        public void GluonRevertWritesTheRevisionAndRefreshesTheWorkspaceExplorer()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two");
            mWk.Write("a.txt", "three");
            // Gluon's revert works from a history descriptor of the changed item and from the
            // changeset 1 revision.
            HistoryDescriptor descriptor = BuildHistoryDescriptor.FromChangeInfo(GetChanges()[0]);
            HistoryRevision first = (HistoryRevision)GetHistory(GetChanges()[0]).GetRevision("1");

            // The fake explorer is registered as the workspace explorer view, so the test can see
            // that the revert asks it to refresh.
            GluonGui.ViewHost viewHost = new GluonGui.ViewHost();
            IRefreshableView explorer = Fake<IRefreshableView>.Create();
            viewHost.AddRefreshableView(ViewType.WorkspaceExplorerView, explorer);

            GluonGui.WorkspaceWindow.Views.Details.History.RevertOperation.RevertToThisRevision(
                mWk.Info, viewHost, Fake<IProgressControls>.Create(), descriptor, first, null, null, null);

            Assert.Equal("one", mWk.Read("a.txt"));
            Assert.Contains("Refresh", Fake<IRefreshableView>.Of(explorer).Calls);
        }

        [Fact]
        public void GluonSaveRevisionDownloadsTheRevisionWithProgress()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two");
            mWk.Write("a.txt", "three");
            HistoryRevision first = (HistoryRevision)GetHistory(GetChanges()[0]).GetRevision("1");
            // The fake progress records, in order, the names of the calls made on it.
            GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress progress =
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Create();

            string saved = Path.Combine(mWk.TempFolder, "saved.txt");
            GluonGui.WorkspaceWindow.Views.Details.History.SaveRevisionOperation.SaveRevision(
                mWk.RepSpec, saved, first, progress);

            Assert.Equal("one", File.ReadAllText(saved));
            // The download shows a progress that cannot be cancelled, updates it and then ends it,
            // in that order.
            Assert.Equal(new[] { "ShowNoCancelableProgress", "RefreshProgress", "EndProgress" },
                Fake<GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.IUpdateProgress>.Of(progress).Calls);
        }

        [Fact]
        public void HistoryFilterMatchesTheTextOrTheGivenColumn()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two");
            mWk.Write("a.txt", "three");
            HistoryRevisionList history = GetHistory(GetChanges()[0]);
            string changesetColumn = PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn);
            List<string> columns = new List<string> { changesetColumn };

            // A plain filter text of "2" leaves only the changeset 2 revision.
            history.Filter(new Filter("2"), columns, null, null);
            Assert.Equal(2, ((HistoryRevision)Assert.Single(history.GetRevisions())).ChangeSet);

            // Prefixing the text with the changeset column name and a colon matches against that
            // column only, which here leaves changeset 1.
            history.Filter(new Filter(changesetColumn + ":1"), columns, null, null);
            Assert.Equal(1, ((HistoryRevision)Assert.Single(history.GetRevisions())).ChangeSet);

            // An empty filter brings both revisions back.
            history.Filter(new Filter(string.Empty), columns, null, null);
            Assert.Equal(2, history.GetCount());
        }

        [Fact]
        public void HistoryMenuOffersRevertOnlyForARevisionThatIsNotLoaded()
        {
            mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two");
            mWk.Write("a.txt", "three");
            ChangeInfo change = GetChanges()[0];
            List<RepObjectInfo> revisions = GetHistory(change).GetRevisions();
            // Changeset 1 is the older revision. Changeset 2 is the revision the workspace has
            // loaded, whose id is change.RevInfo.Id.
            HistoryRevision older = (HistoryRevision)revisions.Find(r => ((HistoryRevision)r).ChangeSet == 1);
            HistoryRevision loaded = (HistoryRevision)revisions.Find(r => ((HistoryRevision)r).ChangeSet == 2);

            // A single older revision offers RevertTo on top of the save and diff entries. The
            // loaded revision lacks RevertTo, and selecting both offers only DiffSelected.
            Assert.Equal(
                HistoryMenuOperations.SaveAs | HistoryMenuOperations.DiffWithPrevious |
                    HistoryMenuOperations.DiffChangeset | HistoryMenuOperations.RevertTo,
                GetOperations(new List<HistoryRevision> { older }, change.RevInfo.Id));
            Assert.Equal(
                HistoryMenuOperations.SaveAs | HistoryMenuOperations.DiffWithPrevious |
                    HistoryMenuOperations.DiffChangeset,
                GetOperations(new List<HistoryRevision> { loaded }, change.RevInfo.Id));
            Assert.Equal(HistoryMenuOperations.DiffSelected,
                GetOperations(new List<HistoryRevision> { older, loaded }, change.RevInfo.Id));
        }

        /// <summary>
        /// Wraps the selection as group info against the loaded revision id and returns the menu
        /// operations that HistoryMenuUpdater allows for it.
        /// </summary>
        static HistoryMenuOperations GetOperations(List<HistoryRevision> selected, long loadedRevisionId)
        {
            return HistoryMenuUpdater.GetAvailableMenuOperations(SelectedHistoryGroupInfo.BuildFromSelection(
                selected.ConvertAll(r => (RepObjectInfo)r), selected, loadedRevisionId, false));
        }

        /// <summary>
        /// Test double for the history view. It keeps only the list, the loaded revision id and the
        /// working branch from each UpdateData call, and drops the users, changesets and
        /// configuration.
        /// </summary>
        class HistoryView : HistoryViewLogic.IHistoryView
        {
            internal HistoryRevisionList List;
            internal long LoadedRevisionId;
            internal BranchInfo WorkingBranch;

            void HistoryViewLogic.IHistoryView.UpdateData(
                List<ResolvedUser> resolvedUsers, ResolvedUser currentUser,
                Dictionary<BranchInfo, ChangesetInfo> branchesAndChangesets, BranchInfo workingBranch,
                HistoryRevisionList list, long loadedRevisionId,
                PlasticGui.WorkspaceWindow.Configuration.WorkspaceUIConfiguration config)
            {
                List = list;
                LoadedRevisionId = loadedRevisionId;
                WorkingBranch = workingBranch;
            }
        }

        /// <summary>
        /// Starts history retrieval for the change's item and fails the test if the retriever
        /// flagged an error before the generated list is read.
        /// </summary>
        HistoryRevisionList GetHistory(ChangeInfo change)
        {
            HistoryDescriptor descriptor = BuildHistoryDescriptor.FromChangeInfo(change);
            HistoryRetriever retriever = new HistoryRetriever(mWk.Info.ClientPath);
            retriever.StartHistory(descriptor);

            Assert.False(retriever.Error);
            return retriever.GetGeneratedHistory(descriptor);
        }

        /// <summary>
        /// Reads the workspace status with default options and moved-item matching, and returns its
        /// list of changes.
        /// </summary>
        List<ChangeInfo> GetChanges()
        {
            return GetStatus.ForWorkspace(mWk.Info, GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions()).Changes;
        }

        readonly TestWorkspace mWk;
    }
}

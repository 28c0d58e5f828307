/*
 * Tests locking in a fresh repository named game on a unique server, with a lock.conf that applies
 * a *.psd rule to that repository. The constructor points PLASTIC_CONFIG_FOLDER at a per-test
 * temporary folder, installs a recording GUI message and a new Plastic.API, and creates the
 * repository and a workspace; Dispose undoes all of this. The tests check which checkouts take
 * locks, how a lock survives a checkin on a task branch, and how FillLocksTable fills the test's
 * View. They also check how locks are released, removed, sorted and filtered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Locks;
using PlasticGui.WorkspaceWindow.QueryViews;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// The PlasticAPI collection keeps these tests from running alongside the others in that
    /// collection, which matters because they replace the static Plastic.API and the config folder
    /// variable.
    /// </summary>
    [Collection("PlasticAPI")]
    public class LocksTests : IDisposable
    {
        public LocksTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "locks-" + Guid.NewGuid().ToString("N"));
            string configFolder = Path.Combine(mTempFolder, "config");
            Directory.CreateDirectory(configFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", configFolder);
            // The first line limits the *.psd rule to the game repository, which
            // LockRulesApplyToTheirRepositoryOnly checks.
            File.WriteAllLines(Path.Combine(configFolder, "lock.conf"), new[] { "rep:game", "*.psd" });
            GuiMessage.Initialize(mGuiMessage);

            Plastic.API = new PlasticAPI();
            // A new server name for each test keeps the repositories of different tests apart.
            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(server, "game").GetRepSpec();
            mWkInfo = Plastic.API.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void LockCheckedInOnATaskBranchIsRetainedAndTheViewReleasesOrRemovesLocks()
        {
            string art = NewFile("art.psd");
            string logo = NewFile("logo.psd");
            // Checking in the workspace root commits both .psd files, so the task branch can start
            // from that changeset.
            long first = Checkin(mWkInfo.ClientPath);
            RepositoryData repository = WorkspaceContent.GetRepository(mWkInfo);
            // The workspace is moved onto /main/task by writing its branch name, so the following
            // checkin lands on the task branch.
            WorkspaceStore.SetBranchName(mWkInfo,
                repository.CreateBranch("/main/task", first, string.Empty, Environment.UserName).Name);

            // code.cs matches no lock rule, so only the two .psd files end up locked.
            Plastic.API.Checkout(mWkInfo, new[] { art, logo, NewFile("code.cs") });
            File.WriteAllText(art, "art changed");
            // After this checkin on the task branch, art.psd keeps its lock, which is then listed
            // with /main/task as its branch and /main as its destination.
            Checkin(art);

            View view = new View();
            // One View object fills all the roles the fill needs, and its ShowErrorPanel throws,
            // so any fill error fails the test.
            new FillLocksTable(view, view).FillTable(mRepSpec, view, mProgress);

            List<LockInfo> locks = view.Locks.GetLocks();
            LockInfo retained = locks.Find(l => l.CmPath == "/art.psd");
            Assert.True(view.ContentShown);
            Assert.Equal(new[] { "/art.psd", "/logo.psd" }, locks.ConvertAll(l => l.CmPath).OrderBy(p => p));
            Assert.Equal(new[] { "Granted", "/main/task", "/main" }, new[]
                {
                    PlasticLocalization.Name.StatusColumn, PlasticLocalization.Name.BranchColumn,
                    PlasticLocalization.Name.DestinationBranchColumn
                }.Select(column => LockInfoView.GetColumnText(mRepSpec, retained, PlasticLocalization.GetString(column))));
            // With the retained art.psd lock and the checked-out logo.psd lock, both Remove and
            // Release are offered.
            Assert.Equal(LockMenuOperations.Remove | LockMenuOperations.Release,
                LockMenuUpdater.GetAvailableMenuOperations(locks.ConvertAll(l => l.Status)));

            // Both locks are passed, but only art.psd's goes away; logo.psd, checked out and never
            // checked in, keeps its lock, and for it only Remove is offered.
            LockOperations.ReleaseLocks(mRepSpec, locks, view, null, mProgress, null);

            Assert.True(view.Refreshed);
            LockInfo locked = Assert.Single(Plastic.API.ListLocks(mRepSpec));
            Assert.Equal("/logo.psd", locked.CmPath);
            Assert.Equal(LockMenuOperations.Remove, LockMenuUpdater.GetAvailableMenuOperations(
                new List<LockInfo.LockStatus> { locked.Status }));

            // RemoveLocks takes the lock that the release left in place, leaving none.
            LockOperations.RemoveLocks(mRepSpec, new List<LockInfo> { locked }, view, null, mProgress, null);

            Assert.Empty(Plastic.API.ListLocks(mRepSpec));
        }

        [Fact]
        public void LockRulesApplyToTheirRepositoryOnly()
        {
            RepositorySpec engine = Plastic.API.CreateRepository(mRepSpec.Server, "engine").GetRepSpec();
            WorkspaceInfo engineWk = Plastic.API.CreateWorkspace(
                Path.Combine(mTempFolder, "engine"), "engine", engine.ToString());
            string engineFile = Path.Combine(engineWk.ClientPath, "art.psd");
            File.WriteAllText(engineFile, "psd");

            // The engine repository has no matching rule, so this checkout of a .psd file takes no
            // lock.
            Plastic.API.Checkout(engineWk, new[] { engineFile });

            Assert.Empty(Plastic.API.ListLocks(engine));
        }

        [Fact]
        public void LocksListFiltersByItemAndSortsByDate()
        {
            Plastic.API.Checkout(mWkInfo, new[] { NewFile("b.psd") });
            Plastic.API.Checkout(mWkInfo, new[] { NewFile("a.psd") });

            LockInfoList list = new LockInfoList(mRepSpec, Plastic.API.ListLocks(mRepSpec));
            // b.psd is checked out before a.psd, and with the flag false the sort puts the later
            // a.psd lock first.
            list.Sort(PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn), false);
            Assert.Equal(new[] { "/a.psd", "/b.psd" }, list.GetLocks().ConvertAll(l => l.CmPath));

            list.Filter(new Filter("b.psd"));
            Assert.Equal("/b.psd", Assert.Single(list.GetLocks()).CmPath);
        }

        /// <summary>
        /// Checks in one path and returns the id of the changeset that the checkin created.
        /// </summary>
        long Checkin(string path)
        {
            return Plastic.API.CreateCheckInOperation().Run(
                mWkInfo, new CheckinParams { paths = new[] { path }, comment = "checkin" }).LastCreatedChangesetId;
        }

        /// <summary>
        /// Creates a file in the workspace whose content is its own name.
        /// </summary>
        string NewFile(string name)
        {
            string path = Path.Combine(mWkInfo.ClientPath, name);
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>
        /// Records what the fill and lock operations did to it: the list they filled, whether
        /// content was shown and whether a refresh was asked for.
        /// </summary>
        class View :
            IGetFilter,
            FillLocksTable.IShowContentView,
            FillLocksTable.ILocksList,
            IRefreshableView
        {
            internal LockInfoList Locks;
            internal bool ContentShown;
            internal bool Refreshed;

            /// <summary>
            /// The empty filter text leaves both locks visible in the first test.
            /// </summary>
            public Filter Get() { return new Filter(string.Empty); }
            public void Clear() { }

            public void ShowEmptyStatePanel(string explanationText) { ContentShown = false; }
            public void ShowErrorPanel(string errorText) { throw new InvalidOperationException(errorText); }
            public void ShowContentPanel() { ContentShown = true; }

            public void Fill(LockInfoList lockInfoList, Filter filter) { Locks = lockInfoList; }

            public void Refresh() { Refreshed = true; }
        }

        readonly string mTempFolder;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
        readonly RecordingGuiMessage mGuiMessage = new RecordingGuiMessage { Answer = true, ThrowOnError = true };
    }
}

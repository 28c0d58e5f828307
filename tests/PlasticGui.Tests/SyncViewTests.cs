/*
 * Integration tests for sync views that create a source and a target repository on a per-instance
 * server name and config folder, then drive the sync-view store, status calculation, branch
 * classification, replication runner, branch exclusions and replication-source queries against
 * them. The constructor checks one changeset into the source's /main and wires one source with one
 * target into the view, so the target starts without that changeset. The PushMain and
 * CalculateStatus helpers are shared by several tests; CalculateStatus always uses the view's
 * first source and that source's first target. Dispose undoes the global API, environment variable
 * and folder set up by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Server;
using PlasticGui.WorkspaceWindow.BranchExplorer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Replication;
using PlasticGui.WorkspaceWindow.Sync;
using PlasticGui.WorkspaceWindow.Sync.Details;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Tests in this collection do not run in parallel with each other, which matters here because
    /// Plastic.API and the environment variable are process-wide.
    /// </summary>
    [Collection("PlasticAPI")]
    public class SyncViewTests : IDisposable
    {
        public SyncViewTests()
        {
            // The folder and the variable are in place before the API is constructed, so they are
            // ready for anything the API reads when it starts.
            Directory.CreateDirectory(mConfigFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mConfigFolder);
            Plastic.API = new PlasticAPI();

            // Both repositories live on mServer, which holds a new GUID for each test instance, so
            // tests never share repositories.
            mSource = RepositorySpec.BuildFromNameAndResolvedServer("game", mServer);
            mTarget = RepositorySpec.BuildFromNameAndResolvedServer("game-mirror", mServer);
            Plastic.API.CreateRepository(mServer, mSource.Name);
            Plastic.API.CreateRepository(mServer, mTarget.Name);
            // Checks in one file on /main on top of changeset 0's tree; the single byte 65 is
            // ASCII "A", which the push test later reads back from the target.
            RepositoryData repository = RepositoryServer.Get().GetRepository(mServer, mSource.Name);
            repository.Checkin(repository.GetBranch("/main"), "first", "bob", repository.GetTree(0).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/a.txt", new byte[] { 65 } } });

            // A single source with a single target; the tests below index [0] into both lists.
            mView = new SyncView("mirror");
            SyncReplicationSource source = new SyncReplicationSource(mView, mSource);
            source.AddReplicationTarget(new SyncReplicationTarget(source, mTarget));
            mView.ReplicationSources.Add(source);
        }

        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            // The recursive delete also removes any workspace a test created under the config
            // folder.
            Directory.Delete(mConfigFolder, true);
        }

        [Fact]
        public void SyncViewsAreSavedReadAndDeleted()
        {
            SyncViewDataStore.SaveSyncView(mView);

            // Assert.Single also proves that the fresh config folder held no other views.
            SyncView read = Assert.Single(SyncViewDataStore.ReadSyncViews());
            Assert.Equal("mirror", read.Name);
            SyncReplicationSource source = (SyncReplicationSource)Assert.Single(read.ReplicationSources);
            Assert.Equal(mSource, source.Repository);
            Assert.Equal(mTarget, Assert.Single(source.Targets).Repository);

            // Deleting the copy that was read back, not mView, is enough to empty the store.
            SyncViewDataStore.DeleteSyncView(read);
            Assert.Empty(SyncViewDataStore.ReadSyncViews());
        }

        [Fact]
        public void LegacySyncViewsFileIsRead()
        {
            // Legacy tab-separated format: the source line gives the server before the repository,
            // and the target line gives the repository before the server, as the expected names
            // below show.
            File.WriteAllLines(Path.Combine(mConfigFolder, "syncviews.conf"), new[] {
                "SyncView: \tmirror\t-\t-",
                "Source repository: \tlocal:8087\tgame\t-",
                "Target: \tgame-mirror\t-\tremote:8087" });

            SyncView read = Assert.Single(SyncViewDataStore.ReadSyncViews());
            SyncReplicationSource source = (SyncReplicationSource)Assert.Single(read.ReplicationSources);
            Assert.Equal("game@local:8087", source.Name);
            Assert.Equal("game-mirror@remote:8087", Assert.Single(source.Targets).Name);

            // A view line with no source line after it must raise CmClientException rather than
            // yield an empty view.
            File.WriteAllText(Path.Combine(mConfigFolder, "syncviews.conf"), "SyncView: \tbroken\n");
            Assert.Throws<Codice.Client.Common.CmClientException>(() => SyncViewDataStore.ReadSyncViews());
        }

        [Fact]
        public void StatusClassifiesBranchesAndPushCopiesTheChangesets()
        {
            // Before any push, /main exists only in the source, so it is the only outgoing branch.
            ReplicationSyncStatus status = CalculateStatus();

            List<PendingBranch> outgoing, incoming, conflicts;
            ClassifyBranches.ForReplicationSyncStatus(status, out outgoing, out incoming, out conflicts);
            Assert.Equal("/main", Assert.Single(outgoing).Branch.Name);
            Assert.Empty(incoming);
            Assert.Empty(conflicts);

            SyncReplicationTargetCategory category =
                FindSyncViewTreeNode.GetAllTargetCategories(SyncViewTree.BuildTree(mView, true))[0];
            // Passing the empty conflict list means no pending branch is flagged as conflicting.
            category.OutgoingCategory.SetPendingBranches(outgoing, conflicts);
            Assert.False(Assert.Single(category.OutgoingCategory.GetCurrentPendingBranches())
                .HasOutgoingIncomingConflict);

            BranchReplicationData push = new BranchReplicationData();
            push.Type = ReplicationType.Push;
            push.SourceRepSpec = mSource;
            push.DestinationRepSpec = mTarget;
            push.BranchInfo = outgoing[0].Branch;
            IWorkspaceWindow window = Fake<IWorkspaceWindow>.Create();
            new ReplicationRunner(window, true).Replicate(new List<BranchReplicationData> { push });

            // The fake window records the names of the members called on it;
            // EndReplicationProgress shows the runner reached the end.
            Assert.Contains("EndReplicationProgress", Fake<IWorkspaceWindow>.Of(window).Calls);
            // After the push /main is neither outgoing nor incoming, so both sides hold the same
            // changesets.
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);
            Assert.Empty(outgoing);
            Assert.Empty(incoming);

            // Switching a target workspace to /main and reading "A" proves the file content was
            // copied, not just the changeset metadata.
            WorkspaceInfo wk = Plastic.API.CreateWorkspace(Path.Combine(mConfigFolder, "wk"), "wk", mTarget.ToString());
            Plastic.API.SwitchToBranch(wk, mTarget, Plastic.API.GetMainBranch(mTarget), null, false);
            Assert.Equal("A", File.ReadAllText(Path.Combine(wk.ClientPath, "a.txt")));
        }

        [Fact]
        public void ExcludedBranchesAreLeftOutOfTheStatus()
        {
            SyncReplicationTarget target = ((SyncReplicationSource)mView.ReplicationSources[0]).Targets[0];
            List<PendingBranch> outgoing, incoming, conflicts;
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);

            // Excluding returns the branches it excluded; the next status no longer reports /main,
            // so the exclusion is stored and applied by the calculator.
            List<ExcludedBranch> excluded = new ExcludedBranchesCalculator().AddExcludeBranches(target, outgoing);

            Assert.Equal("/main", Assert.Single(excluded).Name);
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);
            Assert.Empty(outgoing);
            Assert.Empty(incoming);

            // A new calculator reading the exclusions back shows they outlive the instance that
            // added them.
            ExcludedBranchesCalculator reloaded = new ExcludedBranchesCalculator();
            reloaded.Launch(target);
            ExcludedBranchesToCalculate calculated = Assert.Single(reloaded.GetCalculatedExcludedBranches());
            Assert.Null(calculated.Error);
            Assert.Equal("/main", Assert.Single(calculated.ExcludedBranches).Name);

            // Including the branches again restores /main as outgoing.
            reloaded.IncludeBranches(target, calculated.ExcludedBranches);
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);
            Assert.Single(outgoing);
        }

        [Fact]
        public void LatestReplicationSourceComesFromTheLogsAndServersAlsoFromTheProfiles()
        {
            // Two profiles: one for a remote server and one for the test server in upper case.
            ProfilesConfig.SaveProfile("remote:8087", SEIDWorkingMode.UPWorkingMode, "ann", "secret");
            ProfilesConfig.SaveProfile(mServer.ToUpperInvariant(), SEIDWorkingMode.UPWorkingMode, "ann", "secret");
            List<string> servers;

            // With nothing replicated yet there is no latest source, but the server list is still
            // filled from the profiles, in the order they were saved.
            Assert.Null(ReplicationSourcesQuerier.GetLatestReplicationSource(mTarget, null, out servers));
            Assert.Equal(new[] { "remote:8087", mServer.ToUpperInvariant() }, servers);

            PushMain();

            ReplicationSourceInfo latest = ReplicationSourcesQuerier.GetLatestReplicationSource(
                mTarget, Plastic.API.GetMainBranch(mTarget), out servers);
            Assert.Equal("game", latest.RepositoryName);
            Assert.Equal(mServer, latest.Server);
            // After the push the log's server comes first, spelled exactly as in mServer, and the
            // upper-case profile entry is not listed again, so duplicates are matched without
            // regard to case.
            Assert.Equal(new[] { mServer, "remote:8087" }, servers);
        }

        [Fact]
        public void PropertiesOfAReplicatedChangesetNameItsSource()
        {
            PushMain();
            ChangesetInfo replicated = Plastic.API.GetChangesetInfoFromId(
                mTarget, Plastic.API.GetMainBranch(mTarget).Changeset);
            ChangesetInfo own = Plastic.API.GetChangesetInfoFromId(mTarget, 0);

            // The target's /main head came from the push and names its origin as
            // repository@server; changeset 0 was created in the target itself and gives an empty
            // string.
            Assert.Equal("game@" + mServer, RepObjectPropertiesView.GetReplicationSource(mTarget, replicated));
            Assert.Equal(string.Empty, RepObjectPropertiesView.GetReplicationSource(mTarget, own));
        }

        [Fact]
        public void BranchNeverReplicatedTakesTheLatestSourceOfItsRepository()
        {
            PushMain();
            // This branch is created in the target from changeset 0 and never replicated, so the
            // query falls back to the latest source of the whole repository.
            BranchInfo task = Plastic.API.MkBranch(mTarget, "/main/task", 0, "local only");

            List<string> servers;
            ReplicationSourceInfo latest = ReplicationSourcesQuerier.GetLatestReplicationSource(
                mTarget, task, out servers);

            Assert.Equal("game", latest.RepositoryName);
            // The source repository has never received a replication, so it has no latest source.
            Assert.Null(ReplicationSourcesQuerier.GetLatestReplicationSource(mSource, null, out servers));
        }

        [Fact]
        public void AFailedReplicationIsRetriedAndThenSkippedToTheNextBranch()
        {
            BranchReplicationData bad = new BranchReplicationData();
            bad.Type = ReplicationType.Push;
            bad.SourceRepSpec = mSource;
            // "missing" is never created, so replicating into it fails.
            bad.DestinationRepSpec = RepositorySpec.BuildFromNameAndResolvedServer("missing", mServer);
            bad.BranchInfo = Plastic.API.GetMainBranch(mSource);
            BranchReplicationData good = new BranchReplicationData();
            good.Type = ReplicationType.Push;
            good.SourceRepSpec = mSource;
            good.DestinationRepSpec = mTarget;
            good.BranchInfo = bad.BranchInfo;

            CallRecorder window;
            ReplicationRunner runner = new ReplicationRunner(CallRecorder.Create<IWorkspaceWindow>(out window), true);
            // Trace: the bad push fails (first Failed), Retry fails again (second Failed), and
            // Skip, offered because another branch is queued, moves on to the good push
            // (Finished).
            runner.Replicate(new List<BranchReplicationData> { bad, good });
            runner.Retry(bad);
            Assert.True(runner.IsSkipOptionAvailable());
            runner.Skip();

            List<object[]> ends = window.CallsTo("EndReplicationProgress");
            Assert.Equal(
                new[] { EnumReplicationStatus.Failed, EnumReplicationStatus.Failed, EnumReplicationStatus.Finished },
                ends.ConvertAll(args => ((ReplicationStatus)args[0]).Status));
            Assert.Equal(EnumReplicationStatus.Finished, ReplicationDialogs.BuildOperationFinishedProgress().Status);
            List<PendingBranch> outgoing, incoming, conflicts;
            // The good push delivered /main despite the earlier failures.
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);
            Assert.Empty(outgoing);
        }

        [Fact]
        public void FetchNoDataIsAllowedToTheServerAdministrator()
        {
            RecordingDialogCloser dialog = new RecordingDialogCloser();
            RecordingProgressControls progress = new RecordingProgressControls();

            // With the second argument true, validation succeeds: the dialog closes and no error
            // is shown.
            FetchNoDataValidation.AsyncValidate(mServer, true, dialog, progress);

            Assert.True(dialog.Closed);
            Assert.Empty(progress.Errors);
        }

        [Fact]
        public void PendingBranchesSortNewestFirstAndByName()
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mServer, mSource.Name);
            // Creates /main/task from changeset 0 in the source and checks in on it, so two
            // branches are outgoing and /main/task is the newer one.
            repository.Checkin(Plastic.API.MkBranch(mSource, "/main/task", 0, "task"), "task", "bob",
                new Dictionary<string, RevisionInfo>(repository.GetTree(0).GetRevisionsByPath()),
                new Dictionary<string, byte[]> { { "/a.txt", new byte[] { 65 } } });
            List<PendingBranch> outgoing, incoming, conflicts;
            ClassifyBranches.ForReplicationSyncStatus(CalculateStatus(), out outgoing, out incoming, out conflicts);

            // The comparer is chosen by localized column name; by creation date the newer
            // /main/task comes first.
            outgoing.Sort(new PendingBranchComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn), mServer));
            Assert.Equal(new[] { "/main/task", "/main" }, outgoing.ConvertAll(branch => branch.Branch.Name));

            outgoing.Sort(new PendingBranchComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn), mServer));
            // By name "/main" sorts before "/main/task" because it is a prefix of it.
            Assert.Equal(new[] { "/main", "/main/task" }, outgoing.ConvertAll(branch => branch.Branch.Name));
        }

        [Fact]
        public void ASyncViewIsRenamedOnlyToAnotherNonEmptyName()
        {
            RecordingDialogCloser dialog = new RecordingDialogCloser();
            RecordingProgressControls progress = new RecordingProgressControls();

            // Keeping the same name and giving an empty name each add an error and leave the
            // dialog open.
            NewNameValidation.AsyncValidation(new NewNameData("mirror", "mirror"), dialog, progress);
            NewNameValidation.AsyncValidation(new NewNameData("mirror", string.Empty), dialog, progress);
            Assert.False(dialog.Closed);
            Assert.Equal(2, progress.Errors.Count);

            // A different non-empty name passes and closes the dialog.
            NewNameValidation.AsyncValidation(new NewNameData("mirror", "backup"), dialog, progress);
            Assert.True(dialog.Closed);
        }

        /// <summary>
        /// Pushes the source's /main into the target with a fake window, for tests that need a
        /// replicated changeset in the target.
        /// </summary>
        void PushMain()
        {
            BranchReplicationData push = new BranchReplicationData();
            push.Type = ReplicationType.Push;
            push.SourceRepSpec = mSource;
            push.DestinationRepSpec = mTarget;
            push.BranchInfo = Plastic.API.GetMainBranch(mSource);
            new ReplicationRunner(Fake<IWorkspaceWindow>.Create(), true).Replicate(
                new List<BranchReplicationData> { push });
        }

        /// <summary>
        /// Launches the calculation for the view's first source and its first target and polls
        /// every 10 ms until it reports results.
        /// </summary>
        ReplicationSyncStatus CalculateStatus()
        {
            SyncReplicationSource source = (SyncReplicationSource)mView.ReplicationSources[0];
            SyncStatusCalculator calculator = new SyncStatusCalculator();
            calculator.Launch(source, source.Targets[0]);

            while (!calculator.HasCalculatedSyncs())
                Thread.Sleep(10);

            // Exactly one result is expected, and it must carry no error.
            SyncStatusToCalculate calculated = Assert.Single(calculator.GetCalculatedSyncs());
            Assert.Null(calculated.Error);
            return calculated.ReplicationSyncStatus;
        }

        /// <summary>
        /// Field initializers run before the constructor, and xUnit builds a new instance per test,
        /// so each test gets its own folder and server name; format "N" gives 32 hex digits with no
        /// hyphens.
        /// </summary>
        readonly string mConfigFolder = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));
        readonly string mServer = "sync-" + Guid.NewGuid().ToString("N") + ":8087";
        readonly RepositorySpec mSource;
        readonly RepositorySpec mTarget;
        readonly SyncView mView;
    }
}

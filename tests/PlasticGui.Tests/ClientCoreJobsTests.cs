/*
 * Exercises GUI-facing Plastic API calls against a throwaway workspace built by TestWorkspace.
 * Each test seeds config files, checkins, branches or repository data through the workspace helper
 * or the repository objects, calls one API method, and asserts on what comes back. The constructor
 * builds a fresh workspace per test, and Dispose tears it down, so checkins never leak between
 * tests. The PlasticAPI collection runs these tests one at a time, which matters because
 * ClientConfig, RepositoryServer and the user config folder are reached through static accessors
 * and are changed here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.Locks;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Server;
using Codice.CM.WorkspaceServer;
using Codice.Utils;
using PlasticGui.Diff;
using Xunit;

namespace PlasticGui.Tests
{
    // Jobs of the GUI library that reach the client core and repository server stand-ins.
    [Collection("PlasticAPI")]
    public class ClientCoreJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from its own empty
        /// workspace.
        /// </summary>
        public ClientCoreJobsTests()
        {
            mWk = new TestWorkspace();
        }

        /// <summary>
        /// Runs after each test. Anything a test creates outside mWk, such as the temporary
        /// workspace in the first test, has to be removed by that test itself.
        /// </summary>
        public void Dispose()
        {
            mWk.Dispose();
        }

        [Fact]
        public void AnUnlistedWorkspaceIsAddedBackAndATemporaryOneIsMade()
        {
            // Deleting the workspaces list makes path lookup forget the workspace, which the next
            // assert confirms before it is registered again.
            File.Delete(UserConfigFolder.GetConfigFile("plastic.workspaces"));
            Assert.Null(mWk.Api.GetWorkspaceFromPath(mWk.Info.ClientPath));

            // The re-registered folder must keep its original id. The temporary workspace is
            // created for the same repository spec.
            WorkspaceInfo added = mWk.Api.AddExistingWorkspace(mWk.Info.ClientPath);
            WorkspaceInfo temporary = mWk.Api.CreateTemporaryWorkspace(mWk.RepSpec);

            Assert.Equal(mWk.Info.Id, added.Id);
            // Lookup by a file inside the workspace, not only by its root, must resolve to the
            // same workspace.
            Assert.Equal(mWk.Info.Id, mWk.Api.GetWorkspaceFromPath(mWk.GetPath("a.txt")).Id);
            Assert.Equal(mWk.RepSpec.ToString(), mWk.Api.GetRepositorySpec(temporary).ToString());
            // The temporary workspace folder is deleted here because Dispose only disposes mWk.
            Directory.Delete(temporary.ClientPath, true);
        }

        [Fact]
        public void AllRepositoriesAreThoseOfTheClientConfServerLeavingDeletedOnesOut()
        {
            // Pointing the client config at the test server makes it the server that
            // GetAllRepositories reads from.
            ClientConfigData config = ClientConfig.Get().GetClientConfigData();
            config.WorkspaceServer = mWk.RepSpec.Server;
            ClientConfig.Get().Save(config);
            RepositoryInfo other = mWk.Api.CreateRepository(mWk.RepSpec.Server, "other");
            // Removing the second repository at server level makes the two calls differ: true
            // yields only game, while false still counts the removed one, giving 2.
            RepositoryServer.Get().RemoveRepository(other);

            Assert.Equal(new[] { "game" }, mWk.Api.GetAllRepositories(true).ConvertAll(rep => rep.Name).ToArray());
            Assert.Equal(2, mWk.Api.GetAllRepositories(false).Count);
        }

        [Fact]
        public void TreeNodeChangedNodeAndChangesOfAPathComeFromTheWorkspace()
        {
            // Creates src on disk before a file inside it is checked in.
            Directory.CreateDirectory(mWk.GetPath("src"));
            mWk.CheckinFiles("src/a.cs=one", "b.txt=two");
            mWk.Write("src/a.cs", "changed");
            mWk.Write("b.txt", "changed");

            // Three views of the same edits: the tree node of one file, the changed node of the
            // src folder, and a change list limited to src. b.txt is also edited so the src filter
            // has something to leave out.
            WorkspaceTreeNode node = mWk.Api.GetWorkspaceTreeNode(mWk.Info, mWk.GetPath("src/a.cs"));
            TreeChangedNode changed = mWk.Api.GetChangedNodeForPath(mWk.Info, mWk.GetPath("src"));
            List<ChangeInfo> changes = mWk.Api.GetChanges(
                mWk.Info, new List<string> { mWk.GetPath("src") }, WorkspaceStatusOptions.FindChanged);

            Assert.Equal("a.cs", node.Name);
            // Changed paths are repository paths rooted at /, while Describe gives the
            // workspace-relative form.
            Assert.Equal(new[] { "/src/a.cs" }, changed.ChangedPaths.ToArray());
            Assert.Equal("src/a.cs Changed", mWk.Describe(Assert.Single(changes)));
            // A path outside the workspace yields null rather than an exception.
            Assert.Null(mWk.Api.GetWorkspaceTreeNode(mWk.Info, Path.Combine(mWk.TempFolder, "elsewhere.txt")));
        }

        [Fact]
        public void GuiHelpOutOfDateItemsAreTheHeadChangesNotLoaded()
        {
            // Eleven unrelated earlier files must not appear among the out-of-date items, which
            // hold only the head changes after the loaded changeset.
            mWk.CheckinFiles(Enumerable.Range(1, 11).Select(i => "old" + i + ".txt=old").ToArray());
            long loaded = mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two", "b.txt=new");
            // Marking the middle changeset as loaded and restoring its disk content leaves the
            // head's edit of a.txt and its new b.txt as the only differences.
            WorkspaceContent.SetLoadedChangeset(mWk.Info, loaded);
            mWk.Write("a.txt", "one");
            // b.txt did not exist at the loaded changeset, so it is taken off disk too.
            File.Delete(mWk.GetPath("b.txt"));

            OutOfDateItems items = PlasticGui.Gluon.Help.Conditions.OutOfDateItemsForGuiHelp.Calculate(mWk.Info, mWk.Api);

            OutOfDateItemsByMount byMount = Assert.Single(items.GetOutOfDateItemsByMountList(StringComparer.Ordinal));
            Assert.Equal("/b.txt", Assert.Single(byMount.Added).Path);
            Assert.Equal("/a.txt", Assert.Single(byMount.Changed).Path);
        }

        [Fact]
        public void PendingChangeDiffsShowTheLoadedRevisionAgainstTheDiskAndFolderListings()
        {
            mWk.CheckinFiles("a.txt=old");
            mWk.Write("a.txt", "new");
            Directory.CreateDirectory(mWk.GetPath("dir"));
            mWk.Write("dir/p.txt", "private");
            // FindPrivates adds the private dir/p.txt to the status alongside the changed a.txt.
            List<ChangeInfo> changes = mWk.Api.GetChanges(mWk.Info, new List<string> { mWk.Info.ClientPath },
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindPrivates);
            // The left side of a changed file is a temporary file holding the loaded revision. The
            // right side is the workspace file itself.
            IDiffViewerDataProvider provider = mWk.Api.GetDiffViewerDataProvider(
                mWk.Info, new DiffViewManager(), new BranchResolver(), null);
            // A private folder entry is built by hand so the provider is also asked about a
            // folder.
            ChangeInfo dir = new ChangeInfo();
            dir.Path = mWk.GetPath("dir");
            dir.ChangeTypes = ChangeTypes.Private;

            DiffViewerData changed = provider.GetDiffViewerInfo(changes.Find(c => c.Path == mWk.GetPath("a.txt")), null);
            // For a folder, the left side carries a text listing of its children instead of a
            // file.
            DiffViewerData folder = provider.GetDiffViewerInfo(dir, null);
            string leftFile = changed.Left.File;
            string leftText = File.ReadAllText(leftFile);
            // Clear runs only after leftText is read, because it removes the temporary left file,
            // as the last assert checks.
            provider.Clear();

            Assert.Equal(mWk.GetPath("a.txt"), changed.Right.File);
            Assert.Equal("old", leftText);
            Assert.Contains("---------     <FILE>    p.txt", folder.Left.Content);
            Assert.False(File.Exists(leftFile));
        }

        [Fact]
        public void RepositoryContentIsReadByBranchBySpecAndIntoFiles()
        {
            // Taken before the checkins; the same object then answers for both later changesets.
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            long first = mWk.CheckinFiles("a.txt=one");
            long second = mWk.CheckinFiles("a.txt=two");
            // Revisions of a.txt from both changesets, so the two files should receive one and two
            // in that order.
            RevisionInfo[] revisions = { repository.GetTree(first).GetRevision("/a.txt"),
                repository.GetTree(second).GetRevision("/a.txt") };
            string[] files = { Path.Combine(mWk.TempFolder, "1"), Path.Combine(mWk.TempFolder, "2") };

            // The three arrays are matched by index: spec i, revision i, target file i.
            mWk.Api.GetRevisionDatasToFiles(new[] { mWk.RepSpec, mWk.RepSpec }, revisions, files);
            // The tree of /main at its head holds a single child, whose revision must be the
            // second one.
            SelectorContent head = (SelectorContent)mWk.Api.GetTreeContent(mWk.RepSpec, "/", "/main", true);

            Assert.Equal(new[] { "one", "two" }, files.Select(File.ReadAllText).ToArray());
            Assert.Equal(revisions[1].Id, Assert.Single(head.Tree.Children).RevInfo.Id);
            Assert.Equal(revisions[0].Id,
                mWk.Api.GetRevisionAtChangeset(mWk.RepSpec, revisions[0].ItemId, first).Id);
            // One changeset before a.txt was created, the item has no revision, so the result is
            // null.
            Assert.Null(mWk.Api.GetRevisionAtChangeset(mWk.RepSpec, revisions[0].ItemId, first - 1));
        }

        [Fact]
        public void BranchHeadMovesToAnotherChangesetOfTheBranch()
        {
            long first = mWk.CheckinFiles("a.txt=one");
            mWk.CheckinFiles("a.txt=two");
            BranchInfo main = mWk.Api.GetMainBranch(mWk.RepSpec);

            // Moves the main head back to the first changeset. A new GetMainBranch call must read
            // the moved head.
            mWk.Api.UpdateBranchHead(mWk.RepSpec, main.Id, first);

            Assert.Equal(first, mWk.Api.GetMainBranch(mWk.RepSpec).Changeset);
        }

        [Fact]
        public void RemoteRevisionIsTheSameItemInTheReplicatedChangeset()
        {
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            long changeset = mWk.CheckinFiles("a.txt=one");
            // A second repository on the same server receives a copy of the changeset through
            // ImportChangeset.
            RepositorySpec remoteSpec = mWk.Api.CreateRepository(mWk.RepSpec.Server, "replica").GetRepSpec();
            RepositoryData remote = RepositoryServer.Get().GetRepository(remoteSpec.Server, "replica");
            remote.ImportChangeset(repository, repository.GetBranch("/main"), repository.GetChangeset(changeset));
            RevisionInfo local = repository.GetTree(changeset).GetRevision("/a.txt");

            RevisionInfo result = mWk.Api.GetRemoteRevInfo(mWk.RepSpec, remoteSpec, local);

            // The replica gives the changeset its own id, so the expected revision is found
            // through the changeset GUID, which the import keeps.
            Assert.Equal(remote.GetTree(remote.GetChangeset(repository.GetChangeset(changeset).GUID).ChangesetId)
                .GetRevision("/a.txt").Id, result.Id);
        }

        [Fact]
        public void LocksOfTheRepositoryAreGivenByItemAndTheProxyFetchesRevisionData()
        {
            // lock.conf is written before the checkout so that checking out art.psd in the game
            // repository takes a lock.
            File.WriteAllLines(UserConfigFolder.GetConfigFile("lock.conf"), new[] { "rep:game", "*.psd" });
            mWk.CheckinFiles("art.psd=image");
            RevisionInfo art = WorkspaceContent.GetLoadedTree(mWk.Info)["/art.psd"];
            // The checkout creates the lock that GetLocksForRepoByItemId then reports, keyed by
            // item id.
            new BaseCommandsImpl().CheckOut(mWk.Info, new[] { mWk.GetPath("art.psd") }, false);
            ServerLocks.ForWorkingBranchOnRepoByItem locks = new ServerLocks.ForWorkingBranchOnRepoByItem();

            mWk.Api.GetLocksForRepoByItemId(mWk.RepSpec, mWk.Api.GetMainBranch(mWk.RepSpec).Id, locks);
            RepositoryInfo repInfo = mWk.Api.GetRepositoryInfo(mWk.RepSpec);

            Assert.Equal("/art.psd", locks.LocksByItemId[art.ItemId].CmPath);
            // Fetching data for an existing revision id succeeds, while an unknown id is expected
            // to throw.
            mWk.Api.GetObjectsData(null, repInfo.Server, repInfo, new[] { art.Id }, null, null);
            Assert.ThrowsAny<Exception>(() =>
                mWk.Api.GetObjectsData(null, repInfo.Server, repInfo, new[] { art.Id + 1000 }, null, null));
        }

        [Fact]
        public void ClientSettingsAndIssueTrackerFilesAreRead()
        {
            // client.conf carries the settings read back below; DumpStackTrace is what
            // IsStackTraceEnabled reports.
            File.WriteAllLines(UserConfigFolder.GetConfigFile("client.conf"),
                new[] { "DumpStackTrace=true", "FIPSCompliant=true" });
            // Asks the global config where a repository-specific jira.conf lives. Its folder is
            // created so the file can be written there.
            string trackerFile = Codice.Client.BaseCommands.Config.GlobalConfig.Instance
                .GetGlobalConfigFileNameForRepository(mWk.RepSpec, "issuetrackers", "jira.conf", false);
            Directory.CreateDirectory(Path.GetDirectoryName(trackerFile));
            File.WriteAllText(trackerFile, "url=local");

            mWk.Api.SetReadonlyFilesPreference(true);
            // Only needs to complete without throwing for the given server and user-password mode.
            mWk.Api.CheckCredentials(mWk.RepSpec.Server, SEIDWorkingMode.UPWorkingMode, "user", "secret");

            Assert.True(mWk.Api.IsReadOnlyFilesPreferenceEnabled());
            Assert.True(mWk.Api.IsStackTraceEnabled());
            Assert.Equal(HashAlgorithmType.Sha256, mWk.Api.GetRepositoryHashingAlgorithm(
                mWk.RepSpec.Server, mWk.Api.GetRepositoryInfo(mWk.RepSpec).Id));
            Assert.NotNull(mWk.Api.GetSingleRepoIssueTrackerConfig(
                Codice.Client.BaseCommands.Config.GlobalConfig.Instance, mWk.RepSpec, "jira"));
            // Only the per-repository file exists, so the all-repositories lookup returns null,
            // and so does the workspace-level issue tracker.
            Assert.Null(mWk.Api.GetAllReposIssueTrackerConfig(
                Codice.Client.BaseCommands.Config.GlobalConfig.Instance, mWk.RepSpec.Server, "jira"));
            Assert.Null(mWk.Api.GetIssueTracker(Codice.Client.BaseCommands.Config.GlobalConfig.Instance, mWk.Info));
        }

        [Fact]
        public void RelatedBranchesBringTheChildBranchesOfTheFilteredOnes()
        {
            mWk.CheckinFiles("a.txt=one");
            BranchInfo main = mWk.Api.GetMainBranch(mWk.RepSpec);
            // task has no changeset of its own yet. The checkin below gives it one before sub is
            // created as its child.
            BranchInfo task = mWk.Api.CreateChildBranch(mWk.RepSpec, main, "task", "");
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            repository.Checkin(task, "on task", Environment.UserName, repository.GetTree(main.Changeset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/t.txt", Encoding.UTF8.GetBytes("t") } });
            mWk.Api.CreateChildBranch(mWk.RepSpec, mWk.Api.GetBranchInfo(mWk.RepSpec, "/main/task"), "sub", "");
            DisplayOptions options = new DisplayOptions();
            options.DisplayFullBranchNames = true;
            options.ShowRelatedBranches = true;
            // The filter selects only task. ShowRelatedBranches must then add its child sub while
            // leaving main out.
            options.BranchFilter = new BranchFilter(new List<Guid> { task.GUID }, new List<string> { task.Name }, null);
            options.BranchFilter.IndexedBranchIds.Add(task.GUID);
            BrExTree tree;

            BrExLayout layout = mWk.Api.GetBranchExplorerLayout(
                null, mWk.RepSpec, new FilterCollection(), options, WorkingObjectInfo.Empty, out tree);

            // Captions are full names because DisplayFullBranchNames is set. They are sorted
            // because this test does not check layout order.
            Assert.Equal(new[] { "/main/task", "/main/task/sub" },
                layout.BranchDraws.ConvertAll(draw => draw.Caption).OrderBy(name => name).ToArray());
        }

        [Fact]
        public void ExplainMergeKeepsRelevantOnlyTheChangesetsOfTheMerge()
        {
            RepositoryData repository = WorkspaceContent.GetRepository(mWk.Info);
            long baseCset = mWk.CheckinFiles("a.txt=one");
            // This changeset becomes the destination head on main, and its id is expected to be
            // baseCset + 1.
            mWk.CheckinFiles("b.txt=other");
            BranchInfo task = repository.CreateBranch("/main/task", baseCset, "", Environment.UserName);
            long source = repository.Checkin(task, "task", Environment.UserName, repository.GetTree(baseCset).GetRevisionsByPath(),
                new Dictionary<string, byte[]> { { "/a.txt", Encoding.UTF8.GetBytes("two") } }).ChangesetId;
            PlasticGui.WorkspaceWindow.Merge.MergeController controller = new PlasticGui.WorkspaceWindow.Merge.MergeController(
                mWk.Info, mWk.RepSpec, repository.GetBranch("/main/task"), null,
                EnumMergeType.ChangesetMerge, false, new PlasticGui.WorkspaceWindow.PlasticNotifier());
            // CalculateMerge must run first, because its MergeSource and MergeResult feed the
            // explain-merge data.
            controller.CalculateMerge(true, false, null, null, null);
            PlasticGui.WorkspaceWindow.BranchExplorer.ExplainMergeData data =
                PlasticGui.WorkspaceWindow.BranchExplorer.ExplainMergeDataBuilder.BuildExplainMergeData(
                    controller.MergeSource, controller.MergeResult);
            BrExTree tree;

            // Lays out the first explain-merge entry; the resulting tree flags which changesets
            // are relevant.
            mWk.Api.GetBranchExplorerLayout(mWk.Info, data.RepositoryExplainMergeDataList[0], new DisplayOptions(), out tree);

            // Expected relevant set: base, destination head and source. Both sides are sorted
            // because the tree returns changesets by date.
            Assert.Equal(new[] { baseCset, baseCset + 1, source }.OrderBy(id => id).ToArray(),
                tree.GetChangesetsSortedByDate().FindAll(cset => cset.IsRelevant).ConvertAll(cset => cset.Id)
                    .OrderBy(id => id).ToArray());
        }

        readonly TestWorkspace mWk;
    }
}

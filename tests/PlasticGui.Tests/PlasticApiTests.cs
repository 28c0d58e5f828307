/*
 * Tests a PlasticAPI against a temporary config folder and a server name that is new for each
 * test. The constructor creates the temp folder, points PLASTIC_CONFIG_FOLDER at a "config" folder
 * inside it, picks a unique server and installs the API as the static Plastic.API. Dispose undoes
 * these steps in reverse order. The tests create repositories, workspaces, branches and labels,
 * then read them back through listing, lookup and query calls. They also check that duplicate
 * repositories and duplicate branches are refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.QueryViews;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit never runs two tests of one collection at the same time, which matters because the
    /// environment variable and Plastic.API set below are shared by the whole process.
    /// </summary>
    [Collection("ConfigFolder")]
    public class PlasticApiTests : IDisposable
    {
        public PlasticApiTests()
        {
            // Guid format "N" gives 32 hex digits with no dashes, so each test instance gets its
            // own folder under the system temp path.
            mTempFolder = Path.Combine(Path.GetTempPath(), "plasticapi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            // The config folder sits inside the temp folder, so the recursive delete in Dispose
            // also removes whatever configuration the API writes there.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            // A fresh server name keeps repositories from different tests apart;
            // CreatedRepositoriesAreListed expects exactly its own two repositories in the
            // listing.
            mServer = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mApi = new PlasticAPI();
            Plastic.API = mApi;
        }

        public void Dispose()
        {
            // Cleared before the folder is deleted, so nothing reached through Plastic.API points
            // into a removed folder.
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void CreatedRepositoriesAreListed()
        {
            mApi.CreateRepository(mServer, "game");
            mApi.CreateRepository(mServer, "engine");

            List<RepositoryInfo> repositories = mApi.GetAllRepositories(mServer, true);

            // Names are expected in creation order, "game" before "engine".
            Assert.Equal(new[] { "game", "engine" }, repositories.ConvertAll(rep => rep.Name));
            Assert.True(mApi.CheckRepositoryExists(mServer, "game"));
            // Creating a repository whose name already exists on the same server must throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => mApi.CreateRepository(mServer, "game"));
        }

        [Fact]
        public void CreateWorkspaceMakesAFolderOnTheRepository()
        {
            mApi.CreateRepository(mServer, "game");
            string wkPath = Path.Combine(mTempFolder, "wk");

            // The repository spec string is "name@server", e.g. "game@server-<32 hex>:8087".
            WorkspaceInfo wkInfo = mApi.CreateWorkspace(wkPath, "wk", "game@" + mServer);

            Assert.True(Directory.Exists(wkPath));
            // A path below the workspace root resolves to the same workspace, even though "src"
            // was never created.
            Assert.Equal(wkInfo.Id, mApi.GetWorkspaceFromPath(Path.Combine(wkPath, "src")).Id);
            Assert.Equal("game@" + mServer, mApi.GetRepositorySpec(wkInfo).ToString());

            WorkspaceGuiEntry entry = Assert.Single(mApi.GetAllWorkspaces());
            Assert.Equal("wk", entry.Info.Name);
            // A new workspace is expected to be located on the main branch, "br:/main".
            Assert.Equal("br:/main", entry.Location);
        }

        [Fact]
        public void ChildBranchStartsAtTheHeadOfItsParent()
        {
            RepositorySpec repSpec = mApi.CreateRepository(mServer, "game").GetRepSpec();
            BranchInfo main = mApi.GetMainBranch(repSpec);

            BranchInfo task = mApi.CreateChildBranch(repSpec, main, "task001", "first task");

            // The child's name is the parent's path plus "/" plus the short name: "/main" and
            // "task001" give "/main/task001".
            Assert.Equal("/main/task001", task.Name);
            Assert.Equal(main.Id, task.ParentBranchId);
            Assert.Equal("first task", mApi.GetBranchInfo(repSpec, "/main/task001").Comment);

            ChangesetInfo changeset = mApi.GetChangesetInfoFromId(repSpec, task.Changeset);
            // The changeset the new branch points to belongs to main, so the branch starts from
            // its parent's head and not from a changeset of its own.
            Assert.Equal(main.Id, changeset.BranchId);

            Assert.Throws<InvalidOperationException>(
                () => mApi.CreateChildBranch(repSpec, main, "task001", string.Empty));
        }

        [Fact]
        public void BranchQueriesOfQueryConstantsAreAnsweredFromTheRepository()
        {
            RepositorySpec repSpec = mApi.CreateRepository(mServer, "game").GetRepSpec();
            BranchInfo main = mApi.GetMainBranch(repSpec);
            mApi.CreateChildBranch(repSpec, main, "task001", string.Empty);

            // Branches created moments ago fall within a one-week window, so both must come back
            // from the branch query.
            DateFilter lastWeek = new DateFilter();
            lastWeek.SinceTimeType = SinceTimeType.OneWeekAgo;

            Assert.Equal(
                new[] { "/main", "/main/task001" },
                GetNames(mApi.FindQuery(repSpec, QueryConstants.BuildBranchesQuery(lastWeek, false))));
            Assert.Empty(
                GetNames(mApi.FindQuery(repSpec, QueryConstants.BuildHiddenBranchesQuery())));
            // ChangesetsOnBranchQuery is a format string taking the branch and the repository
            // spec; a new repository holds only changeset 0 on /main.
            Assert.Equal(
                new[] { "0" },
                GetNames(mApi.FindQuery(repSpec, string.Format(
                    QueryConstants.ChangesetsOnBranchQuery, "/main", repSpec))));

            mApi.MkLabel(repSpec, "BL001", 0, "first build");
            Assert.Equal(
                new[] { "BL001" },
                GetNames(mApi.FindQuery(repSpec, QueryConstants.LabelsQuery + " where owner = 'me'")));
        }

        [Fact]
        public void CurrentUserIsTheUserOfTheProcess()
        {
            ResolvedUser user = mApi.GetCurrentUser(mServer);

            Assert.Equal(Environment.UserName, user.Name);
            // With an empty filter the server is expected to report exactly one user, the same one
            // GetCurrentUser resolved.
            Assert.Equal(user.Seid, Assert.Single(mApi.GetUsers(mServer, string.Empty)).Seid);
            Assert.Equal(user.Seid, mApi.GetSeidFromName(mServer, Environment.UserName, false));
        }

        /// <summary>
        /// Reads only the first result set of a query. Branches and labels (MarkerInfo) give their
        /// names; any other object is cast to ChangesetInfo and gives its id as text, e.g. "0", so
        /// an object of another type makes the cast throw.
        /// </summary>
        static List<string> GetNames(QueryResult result)
        {
            List<string> names = new List<string>();
            foreach (RepObjectInfo repObject in result.Result[0])
            {
                if (repObject is BranchInfo)
                    names.Add(((BranchInfo)repObject).Name);
                else if (repObject is MarkerInfo)
                    names.Add(((MarkerInfo)repObject).Name);
                else
                    names.Add(((ChangesetInfo)repObject).ChangesetId.ToString());
            }
            return names;
        }

        readonly string mTempFolder;
        readonly string mServer;
        readonly IPlasticAPI mApi;
    }
}

using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.Filters.Date;
using PlasticGui.WorkspaceWindow.QueryViews;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class QueryViewsTests : IDisposable
    {
        public QueryViewsTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "queryviews-" + Guid.NewGuid().ToString("N"));
            mConfigFolder = Path.Combine(mTempFolder, "config");
            Directory.CreateDirectory(mConfigFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mConfigFolder);
            ViewQueryStorer.ResetForTesting();
            WorkspaceUIConfiguration.ResetForTesting();

            PlasticAPI api = new PlasticAPI();
            Plastic.API = api;

            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = api.CreateRepository(server, "game").GetRepSpec();
            mWkInfo = api.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            ViewQueryStorer.ResetForTesting();
            WorkspaceUIConfiguration.ResetForTesting();
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void BranchesQueryResultIsSortedAndFiltered()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "fix the menu");
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "new level");

            ViewQueryResult result = new ViewQueryResult(Plastic.API.FindQuery(
                mWkInfo, QueryConstants.BuildBranchesQuery(null, false)));

            string nameColumn = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);
            string commentColumn = PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn);

            result.Sort(nameColumn, false);
            Assert.Equal(
                new[] { "/main/task002", "/main/task001", "/main" },
                GetNames(result));

            result.ApplyFilter(new Filter("LEVEL"), new List<string> { nameColumn, commentColumn });
            Assert.Equal(new[] { "/main/task002" }, GetNames(result));

            result.ApplyFilter(new Filter("comment:menu"), new List<string> { nameColumn, commentColumn });
            Assert.Equal(new[] { "/main/task001" }, GetNames(result));
        }

        [Fact]
        public void StoredQueriesAreKeptPerWorkspaceAndView()
        {
            ViewQueryStorer.Get(mWkInfo).AddQuery(ViewType.BranchesView, " find branch where owner = 'me' ");
            ViewQueryStorer.Get(mWkInfo).SetDefaultQuery(
                ViewType.ShelvesView, QueryConstants.BuildShelvesQuery(true));

            ViewQueryStorer.ResetForTesting();
            ViewQueryStorer storer = ViewQueryStorer.Get(mWkInfo);

            Assert.Equal(
                new[] { "find branch", "find branch where owner = 'me'" },
                storer.GetQueriesOrderedByDate(ViewType.BranchesView));
            Assert.Equal("find shelves where owner = 'me'", storer.GetDefaultQuery(ViewType.ShelvesView));
            Assert.Equal("find label", storer.GetDefaultQuery(ViewType.LabelsView));
            Assert.True(File.Exists(Path.Combine(mConfigFolder, "queries.conf")));
        }

        [Fact]
        public void ChangesetsOfAQueryAreFilteredByBranchAndUser()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", string.Empty);

            QueryResult queryResult = Plastic.API.FindQuery(mWkInfo, QueryConstants.ChangesetsQuery);
            List<object> changesets = new ViewQueryResult(queryResult).GetObjects();

            List<BranchInfo> branches = QueryViewsOperations.LoadBranchesFromQueryResult(queryResult);
            Assert.Equal(new[] { "/main" }, branches.ConvertAll(branch => branch.Name));

            ResolvedUser me = Assert.Single(QueryViewsOperations.ResolveUsers(queryResult));
            Assert.Equal(Plastic.API.GetCurrentUser(mRepSpec.Server).Name, me.Name);

            List<BranchInfo> allBranches = new List<BranchInfo> { main, task };
            Assert.Single(QueryViewsOperations.FilterObjects(changesets, allBranches, new DisplayFilters
            {
                BranchFilter = new BranchFilter(new List<Guid> { main.GUID }, new List<string> { main.Name }, null),
                UserFilter = new UserFilter(new List<SEID> { me.User }, null)
            }));
            Assert.Empty(QueryViewsOperations.FilterObjects(changesets, allBranches, new DisplayFilters
            {
                BranchFilter = new BranchFilter(new List<Guid> { task.GUID }, new List<string> { task.Name }, null)
            }));
            Assert.Empty(QueryViewsOperations.FilterObjects(changesets, allBranches, new DisplayFilters
            {
                UserFilter = new UserFilter(new List<SEID> { new SEID("someone-else") }, null)
            }));
        }

        [Fact]
        public void DateFilterOfAViewIsKeptInTheWorkspaceConfiguration()
        {
            IFilterConfig<DateFilter> filterConfig = new DateFilterConfig(mWkInfo, FilterableViewType.BranchesView);
            filterConfig.SetWorkspaceUIConfiguration(WorkspaceUIConfiguration.Get(mWkInfo));

            DateFilter january = new DateFilter(
                SinceTimeType.PickDate, new DateTime(2026, 1, 5), true, new DateTime(2026, 2, 1), "january");
            filterConfig.SetCurrentFilter(january);
            filterConfig.SaveFilter(january);
            filterConfig.RenameCurrentFilter("recent");

            WorkspaceUIConfiguration.ResetForTesting();
            WorkspaceUIConfiguration config = WorkspaceUIConfiguration.Get(mWkInfo);

            Assert.Equal("recent", config.BranchesViewFilters.DateFilter.FilterName);
            Assert.Equal("recent", Assert.Single(config.DateFilters).FilterName);
            Assert.Null(config.ChangesetsViewFilters.DateFilter);
            Assert.Equal(
                string.Format("find branch where date > '{0}' and date <= '{1}'",
                    new DateTime(2026, 1, 5).ToShortDateString(), new DateTime(2026, 2, 1).ToShortDateString()),
                QueryConstants.BuildBranchesQuery(config.BranchesViewFilters.DateFilter, false));
        }

        static string[] GetNames(ViewQueryResult result)
        {
            return result.GetObjects().ConvertAll(obj => ((BranchInfo)obj).Name).ToArray();
        }

        readonly string mTempFolder;
        readonly string mConfigFolder;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
    }
}

/*
 * Tests the query-backed views: sorting and text filtering of query results, stored queries and
 * date filters that persist to configuration files, branch and user display filters, the fillers
 * for the branches, shelves and labels views, and the menu and sidebar helpers. The repository,
 * workspace and config folder come from the inherited RepositoryTest fields. ViewParts is a single
 * fake that stands in for most of the panels a filler needs and keeps what they are given.
 * CallRecorder proxies stand in for the tables and record each call with its arguments, so a test
 * can pull out what a view filled in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.Filters.Date;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews.Shelves;
using Xunit;

namespace PlasticGui.Tests
{
    public class QueryViewsTests : RepositoryTest
    {
        [Fact]
        public void BranchesQueryResultIsSortedAndFiltered()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            // The comments are chosen so that one text filter hits only the name or comment of a
            // single branch.
            Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "fix the menu");
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "new level");

            ViewQueryResult result = new ViewQueryResult(Plastic.API.FindQuery(
                mWkInfo, QueryConstants.BuildBranchesQuery(null, false)));

            string nameColumn = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);
            string commentColumn = PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn);

            // The false argument sorts descending, which puts /main/task002 first and /main last.
            result.Sort(nameColumn, false);
            Assert.Equal(
                new[] { "/main/task002", "/main/task001", "/main" },
                GetNames(result));

            // "LEVEL" matches the comment "new level" despite the different case, and the next
            // call's result shows that a new filter replaces the previous one rather than
            // narrowing it further.
            result.ApplyFilter(new Filter("LEVEL"), new List<string> { nameColumn, commentColumn });
            Assert.Equal(new[] { "/main/task002" }, GetNames(result));

            // The comment: prefix limits the match to the comment column, so only task001 ("fix
            // the menu") is left.
            result.ApplyFilter(new Filter("comment:menu"), new List<string> { nameColumn, commentColumn });
            Assert.Equal(new[] { "/main/task001" }, GetNames(result));
        }

        [Fact]
        public void LabelsAndChangesetsOfAQueryShowTheirBranch()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            // The labels are created out of order, so the ascending sort below has to reorder them
            // to BL001, BL002.
            Plastic.API.MkLabel(mRepSpec, "BL002", main.Changeset, string.Empty);
            Plastic.API.MkLabel(mRepSpec, "BL001", main.Changeset, string.Empty);

            string nameColumn = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);
            string branchColumn = PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn);

            ViewQueryResult labels = new ViewQueryResult(Plastic.API.FindQuery(mWkInfo, QueryConstants.LabelsQuery));
            labels.Sort(nameColumn, true);
            Assert.Equal(
                new[] { "BL001", "BL002" },
                labels.GetObjects().ConvertAll(label => ((MarkerInfo)label).Name).ToArray());

            ViewQueryResult changesets = new ViewQueryResult(
                Plastic.API.FindQuery(mWkInfo, QueryConstants.ChangesetsQuery));
            // The new repository holds a single changeset on /main, so the first filter keeps it
            // and the second keeps nothing.
            changesets.ApplyFilter(new Filter("branch:/main"), new List<string> { branchColumn });
            Assert.Equal(1, changesets.Count());
            changesets.ApplyFilter(new Filter("branch:/main/task"), new List<string> { branchColumn });
            Assert.Equal(0, changesets.Count());
        }

        [Fact]
        public void StoredQueriesAreKeptPerWorkspaceAndView()
        {
            // The surrounding spaces are stored trimmed, as the expected list shows.
            ViewQueryStorer.Get(mWkInfo).AddQuery(ViewType.BranchesView, " find branch where owner = 'me' ");
            ViewQueryStorer.Get(mWkInfo).SetDefaultQuery(
                ViewType.ShelvesView, QueryConstants.BuildShelvesQuery(true));

            // Dropping the cached storer makes Get reload from disk, so these asserts check what
            // was persisted to queries.conf and not what is held in memory.
            ViewQueryStorer.ResetForTesting();
            ViewQueryStorer storer = ViewQueryStorer.Get(mWkInfo);

            // The built-in "find branch" comes first because it is older than the query added
            // above.
            Assert.Equal(
                new[] { "find branch", "find branch where owner = 'me'" },
                storer.GetQueriesOrderedByDate(ViewType.BranchesView));
            Assert.Equal("find shelves where owner = 'me'", storer.GetDefaultQuery(ViewType.ShelvesView));
            // Views that were never given a query return their built-in defaults.
            Assert.Equal("find label", storer.GetDefaultQuery(ViewType.LabelsView));
            Assert.Equal(
                "find removed where owner = 'me' and date > '15 days ago'",
                storer.GetDefaultQuery(ViewType.UndeleteView));
            Assert.True(File.Exists(Path.Combine(mConfigFolder, "queries.conf")));
        }

        [Fact]
        public void QueriesStoredForAllWorkspacesGoToTheFirstWorkspaceOpened()
        {
            // A queries.conf line in View=query form, followed by a line holding only #, is read
            // as the default branches query for the workspace opened here.
            File.WriteAllLines(Path.Combine(mConfigFolder, "queries.conf"),
                new[] { "BranchesView=find branch where owner = 'me'", "#" });

            Assert.Equal("find branch where owner = 'me'",
                ViewQueryStorer.Get(mWkInfo).GetDefaultQuery(ViewType.BranchesView));
        }

        [Fact]
        public void ChangesetsOfAQueryAreFilteredByBranchAndUser()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", string.Empty);

            QueryResult queryResult = Plastic.API.FindQuery(mWkInfo, QueryConstants.ChangesetsQuery);
            List<object> changesets = new ViewQueryResult(queryResult).GetObjects();

            // Only /main appears because task001 holds no changesets in this query result.
            List<BranchInfo> branches = QueryViewsOperations.LoadBranchesFromQueryResult(queryResult);
            Assert.Equal(new[] { "/main" }, branches.ConvertAll(branch => branch.Name));

            ResolvedUser me = Assert.Single(QueryViewsOperations.ResolveUsers(queryResult));
            Assert.Equal(Plastic.API.GetCurrentUser(mRepSpec.Server).Name, me.Name);

            List<BranchInfo> allBranches = new List<BranchInfo> { main, task };
            // The changeset is kept only when it passes both filters; a filter left null is not
            // applied, so the last case filters by user alone.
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
            // The config object must be set before the filter calls below, which save into it.
            filterConfig.SetWorkspaceUIConfiguration(WorkspaceUIConfiguration.Get(mWkInfo));

            DateFilter january = new DateFilter(
                SinceTimeType.PickDate, new DateTime(2026, 1, 5), true, new DateTime(2026, 2, 1), "january");
            filterConfig.SetCurrentFilter(january);
            filterConfig.SaveFilter(january);
            // Renaming the current filter also renames the saved copy, since a single saved filter
            // named "recent" is found after the reload.
            filterConfig.RenameCurrentFilter("recent");

            // Resetting forces a reload from disk, which proves the filter was persisted and that
            // the changesets view was left without one.
            WorkspaceUIConfiguration.ResetForTesting();
            WorkspaceUIConfiguration config = WorkspaceUIConfiguration.Get(mWkInfo);

            Assert.Equal("recent", config.BranchesViewFilters.DateFilter.FilterName);
            Assert.Equal("recent", Assert.Single(config.DateFilters).FilterName);
            Assert.Null(config.ChangesetsViewFilters.DateFilter);
            // The query uses ToShortDateString, so the expected text follows the current culture's
            // date format.
            Assert.Equal(
                string.Format("find branch where date > '{0}' and date <= '{1}'",
                    new DateTime(2026, 1, 5).ToShortDateString(), new DateTime(2026, 2, 1).ToShortDateString()),
                QueryConstants.BuildBranchesQuery(config.BranchesViewFilters.DateFilter, false));
        }

        [Fact]
        public void BranchesViewIsFilledAsATreeOrAListAndFilteredByTextAndUser()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", string.Empty);
            Plastic.API.CreateChildBranch(mRepSpec, task, "fix", string.Empty);
            Plastic.API.CreateChildBranch(mRepSpec, main, "task002", string.Empty);

            // ViewParts serves as the query text source, the text filter, the progress controls
            // and the filters and query panels, so one object collects everything the filler
            // passes out.
            ViewParts parts = new ViewParts(QueryConstants.BranchesQuery);
            CallRecorder table;
            // Each FillItemsAndSelectRows call is recorded, and CallsTo(...)[n][0] is the first
            // argument of the n-th call, which holds the tree that was built.
            IPlasticTree<BranchTreeNode> branchesTable = CallRecorder.Create<IPlasticTree<BranchTreeNode>>(out table);
            // The help events file gets a unique temp name so that no state is shared with other
            // tests or runs.
            FillBranchesView view = new FillBranchesView(
                mWkInfo, PlasticGui.Help.GuiHelp.ForPlastic(),
                PlasticGui.Help.GuiHelpEvents.InitFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))),
                null, parts, parts, null);
            view.InitializeFiltersAndFillView(branchesTable, parts,
                Fake<PlasticGui.Help.ShowHelp.IHelpPanel>.Create(), parts, parts, null,
                FillBranchesView.ViewMode.Tree, false);

            BranchesTree tree = (BranchesTree)table.CallsTo("FillItemsAndSelectRows")[0][0];
            // In tree mode /main is the single root; "fix" is a child of task001 and not of /main.
            BranchTreeNode root = (BranchTreeNode)Assert.Single(tree.GetNodes());
            Assert.Equal(new[] { "task001", "task002" }, GetShortNames(root.GetChildren()));
            Assert.Equal("/main", view.GetWorkingBranch().Name);

            ((IPlasticTree)tree).Filter(
                new Filter("fix"),
                new List<string> { PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn) });
            // Filtering on "fix" keeps task001 because it leads to the match, and drops task002.
            BranchTreeNode taskNode = (BranchTreeNode)Assert.Single(root.GetChildren());
            Assert.Equal(new[] { "fix" }, GetShortNames(taskNode.GetChildren()));

            view.SwitchViewMode(branchesTable, FillBranchesView.ViewMode.List, null);
            // List mode flattens all four branches into one level.
            Assert.Equal(4, ((IPlasticTree)table.CallsTo("FillItemsAndSelectRows")[1][0]).GetNodesCount());

            parts.Config.BranchesViewFilters.UserFilter = new UserFilter(new List<SEID> { new SEID("someone-else") }, null);
            view.UpdateView(branchesTable);
            // With the user filter set to a user who owns none of the branches, nothing is left.
            Assert.Equal(0, ((IPlasticTree)table.CallsTo("FillItemsAndSelectRows")[2][0]).GetNodesCount());

            parts.Config.BranchesViewFilters.UserFilter = null;
            parts.Config.BranchesViewFilters.BranchFilter = new BranchFilter(
                new List<Guid> { task.GUID }, new List<string> { task.Name }, null);
            view.UpdateView(branchesTable);
            // The branch filter on task001 leaves that branch alone; its child "fix" is not added.
            BranchTreeNode onlyTask = (BranchTreeNode)Assert.Single(
                ((IPlasticTree)table.CallsTo("FillItemsAndSelectRows")[3][0]).GetNodes());
            Assert.Equal("task001", onlyTask.ShortBranchName);

            // With the extra true argument, the filler loads the hidden-branches query into the
            // query panel, and ViewParts then returns it from IGetQueryText.Get.
            view.InitializeFiltersAndFillView(branchesTable, parts,
                Fake<PlasticGui.Help.ShowHelp.IHelpPanel>.Create(), parts, parts, null,
                FillBranchesView.ViewMode.List, false, true);
            Assert.Equal(QueryConstants.BuildHiddenBranchesQuery(), ((IGetQueryText)parts).Get());
        }

        [Fact]
        public void ShelvesViewShowsOnlyMineByDefault()
        {
            Codice.CM.Server.RepositoryServer server = Codice.CM.Server.RepositoryServer.Get();
            Codice.CM.Server.RepositoryData repository = server.GetRepository(mRepSpec.Server, mRepSpec.Name);
            long head = Plastic.API.GetMainBranch(mRepSpec).Changeset;
            // The shelves are created straight on the server repository, one owned by the current
            // user and one by someone-else, so the default user filter has something to exclude.
            repository.CreateShelve(head, "mine", server.GetCurrentUser().Data, new Dictionary<string, byte[]>());
            repository.CreateShelve(head, "theirs", "someone-else", new Dictionary<string, byte[]>());

            ViewParts parts = new ViewParts(QueryConstants.ShelvesQuery);
            FillShelvesView view = new FillShelvesView(mWkInfo, parts, parts, parts);

            // The first fill already applies a "by me" user filter, so only the shelve owned by
            // the current user reaches IShelvesList.Fill.
            view.InitializeFiltersAndFillView(parts, parts, parts, parts, null);

            Assert.Equal("mine", ((ChangesetInfo)Assert.Single(parts.Shown)).Comment);
            Assert.Equal(
                Plastic.API.GetCurrentUser(mRepSpec.Server).Name,
                parts.CurrentUser.Name);
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.FilterByMeButton),
                parts.Config.ShelvesViewFilters.UserFilter.FilterName);

            // An empty list switches the view to its empty-state panel, whose text ViewParts
            // records.
            view.ShowContentOrEmptyState(new List<object>());
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.NoShelvesCreatedYet),
                parts.EmptyStateText);
        }

        [Fact]
        public void BranchMenuOffersWhatTheSelectionAndWorkspaceAllow()
        {
            // With a first argument of 1, the other flags false and everything visible, merge,
            // switch, merge request and hide/unhide are all offered.
            BranchMenuOperations single = BranchMenuUpdater.GetAvailableMenuOperations(
                1, false, false, false, BranchSelectionHiddenState.AllVisible);
            Assert.True(single.HasFlag(BranchMenuOperations.MergeBranch | BranchMenuOperations.SwitchToBranch |
                BranchMenuOperations.CreateMergeRequest | BranchMenuOperations.HideUnhide));

            // Changing the second and fourth flags to true keeps switching but removes merging and
            // merge requests.
            BranchMenuOperations gluonTopLevel = BranchMenuUpdater.GetAvailableMenuOperations(
                1, true, false, true, BranchSelectionHiddenState.AllVisible);
            Assert.True(gluonTopLevel.HasFlag(BranchMenuOperations.SwitchToBranch));
            Assert.False(gluonTopLevel.HasFlag(BranchMenuOperations.MergeBranch));
            Assert.False(gluonTopLevel.HasFlag(BranchMenuOperations.CreateMergeRequest));

            // With a first argument of 2 and a mixed hidden state, the result is exactly Delete
            // and FilterSelected and no other flag.
            Assert.Equal(
                BranchMenuOperations.Delete | BranchMenuOperations.FilterSelected,
                BranchMenuUpdater.GetAvailableMenuOperations(2, false, true, false, BranchSelectionHiddenState.Mixed));
        }

        [Fact]
        public void LabelsViewIsFilledWithTheRepositoryLabels()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            Plastic.API.MkLabel(mRepSpec, "BL001", main.Changeset, string.Empty);
            Plastic.API.MkLabel(mRepSpec, "BL002", main.Changeset, string.Empty);

            ViewParts parts = new ViewParts(QueryConstants.LabelsBeginningQuery);
            CallRecorder filterText;
            CallRecorder table;
            IGetFilterText getFilterText = CallRecorder.Create<IGetFilterText>(out filterText);
            filterText.Answers["Get"] = string.Empty;
            IPlasticTable<object> labelsTable = CallRecorder.Create<IPlasticTable<object>>(out table);

            PlasticGui.WorkspaceWindow.Views.QueryViews.Labels.FillLabelsView view =
                new PlasticGui.WorkspaceWindow.Views.QueryViews.Labels.FillLabelsView(
                    mWkInfo, PlasticGui.Help.GuiHelp.ForPlastic(),
                    PlasticGui.Help.GuiHelpEvents.InitFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))),
                    parts, getFilterText, null);
            view.InitializeFiltersAndFillView(labelsTable, parts,
                Fake<PlasticGui.Help.ShowHelp.IHelpPanel>.Create(), parts, parts, null);

            IList<object> shown = (IList<object>)Assert.Single(table.CallsTo("FillEntriesAndSelectRows"))[0];
            Assert.Equal(new[] { "BL001", "BL002" },
                shown.Select(label => ((MarkerInfo)label).Name).OrderBy(name => name).ToArray());
            Assert.NotNull(parts.Config);
        }

        [Fact]
        public void GluonChangesetMenuOffersDiffAndSwitchForOneChangesetOnly()
        {
            // Gluon offers diff and switch for a single changeset and nothing for two.
            Assert.Equal(
                PlasticGui.WorkspaceWindow.QueryViews.Changesets.ChangesetMenuOperations.DiffChangeset |
                PlasticGui.WorkspaceWindow.QueryViews.Changesets.ChangesetMenuOperations.SwitchToChangeset,
                GluonGui.WorkspaceWindow.Views.Changesets.ChangesetMenuUpdater.GetAvailableMenuOperations(1));
            Assert.Equal(
                PlasticGui.WorkspaceWindow.QueryViews.Changesets.ChangesetMenuOperations.None,
                GluonGui.WorkspaceWindow.Views.Changesets.ChangesetMenuUpdater.GetAvailableMenuOperations(2));
        }

        [Fact]
        public void SidebarNamesTheIncomingMergeApartFromOtherMerges()
        {
            // Only the incoming merge gets its own sidebar text; other merge types share the
            // generic merge text.
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.MainSidebarIncomingChangesItem),
                PlasticGui.WorkspaceWindow.GetSidebarButtonText.ForMergeView(EnumMergeType.IncomingMerge));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.MainSidebarMergeItem),
                PlasticGui.WorkspaceWindow.GetSidebarButtonText.ForMergeView(EnumMergeType.ChangesetMerge));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.MainSidebarItemsItem),
                PlasticGui.WorkspaceWindow.GetSidebarButtonText.ForView(ViewType.ItemsView));
        }

        /// <summary>
        /// ShowError throws, so any error a filler reports fails the test at once; LoadQuery
        /// replaces the text that IGetQueryText.Get returns, and IGetFilter always returns an empty
        /// filter.
        /// </summary>
        class ViewParts : IGetQueryText, IGetFilter, FillShelvesView.IShowContentView,
            FillShelvesView.IShelvesList, IProgressControls, IFiltersPanel, IQueryPanel
        {
            internal List<object> Shown;
            internal UserFilterModel CurrentUser;
            internal WorkspaceUIConfiguration Config;
            internal string EmptyStateText;

            internal ViewParts(string query)
            {
                mQuery = query;
            }

            string IGetQueryText.Get() { return mQuery; }
            Filter IGetFilter.Get() { return new Filter(string.Empty); }
            void IGetFilter.Clear() { }
            void FillShelvesView.IShowContentView.ShowContentPanel() { EmptyStateText = null; }
            void FillShelvesView.IShowContentView.ShowEmptyStatePanel(string text, bool showReset) { EmptyStateText = text; }
            void FillShelvesView.IShelvesList.Fill(List<object> shelves, ChangesetInfo toSelect, Filter filter) { Shown = shelves; }
            void IProgressControls.ShowProgress(string message) { }
            void IProgressControls.HideProgress() { }
            void IProgressControls.ShowNotification(string message) { }
            void IProgressControls.ShowError(string message) { throw new InvalidOperationException(message); }
            void IProgressControls.ShowWarning(string message) { }
            void IProgressControls.ShowSuccess(string message) { }
            void IFiltersPanel.SetWorkspaceUIConfiguration(WorkspaceUIConfiguration config) { Config = config; }
            void IFiltersPanel.SetData(List<UserFilterModel> users, UserFilterModel currentUser,
                List<BranchFilterModel> branches, BranchFilterModel workingBranch, List<UserFilterModel> reviewers)
            {
                CurrentUser = currentUser;
            }
            void IFiltersPanel.LoadConfiguration() { }
            void IFiltersPanel.SetReviewersStatusFilterVisibility(bool isVisible) { }
            void IQueryPanel.LoadQuery(string query) { mQuery = query; }
            void IQueryPanel.UpdateBeginningQuery(string query) { }

            string mQuery;
        }

        /// <summary>
        /// The explicit cast in the foreach throws InvalidCastException if a node is not a
        /// BranchTreeNode.
        /// </summary>
        static string[] GetShortNames(IEnumerable<IPlasticTreeNode> nodes)
        {
            List<string> result = new List<string>();
            foreach (BranchTreeNode node in nodes)
                result.Add(node.ShortBranchName);
            return result.ToArray();
        }

        /// <summary>
        /// Every object must be a BranchInfo, so this helper only suits branch queries.
        /// </summary>
        static string[] GetNames(ViewQueryResult result)
        {
            return result.GetObjects().ConvertAll(obj => ((BranchInfo)obj).Name).ToArray();
        }
    }
}

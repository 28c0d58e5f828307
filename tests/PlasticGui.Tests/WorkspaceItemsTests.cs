/*
 * Tests item-level operations of the workspace window against a real repository and workspace made
 * fresh for every test. They cover open-with programs, file links, searching the configuration
 * tree, browsing a changeset, undelete, new-name validation, ignore patterns, xlink expansion
 * rules, new files and folders, and status and size calculation. The constructor sets a temporary
 * config folder and a new Plastic.API with in-memory GUI settings. It also creates repository
 * 'game' on a unique server and workspace 'wk'. Helpers write files, check changes in through the
 * workspace or straight into the server's repository, and run searches. The nested classes record
 * calls, errors and tree updates for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.CM.Server;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Checkin;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search;
using PlasticGui;
using PlasticGui.Gluon.Undelete;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.BrowseRepository;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Items.Menu;
using PlasticGui.WorkspaceWindow.Open;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// Shares the 'PlasticAPI' collection, so these never run at the same time as other tests that
    /// replace Plastic.API.
    /// </summary>
    [Collection("PlasticAPI")]
    public class WorkspaceItemsTests : IDisposable
    {
        public WorkspaceItemsTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "wkitems-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            // GUI settings are kept in memory, so no config file has to be chosen here.
            PlasticGuiConfig.InitAsDefaultInMemory();

            string server = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            Plastic.API.CreateRepository(server, "game");
            mWkInfo = Plastic.API.CreateWorkspace(
                Path.Combine(mTempFolder, "wk"), "wk", "game@" + server);
        }

        /// <summary>
        /// Clears the static API and the config variable, then deletes the temporary folder along
        /// with the workspace and everything the tests wrote into it.
        /// </summary>
        public void Dispose()
        {
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void OpenWithResolvesTheProgramAndStoresTheChoices()
        {
            string file = WriteFile("readme.txt", "hello");

            // Arguments is not set here, yet it reads back as '@file'.
            OpenWithDataStore.Save(new List<OpenWithProgram>
            {
                new OpenWithProgram { Header = "Editor", Path = "/usr/bin/editor", Shortcut = "E" }
            });
            // Stores 'game@remote:8087' as a server for the local spec 'game@local:8087'; a lookup
            // for another spec returns nothing.
            AnnotateOnServerDataStore.Add("game@remote:8087", "game@local:8087");

            OpenWithProgram program = Assert.Single(OpenWithDataStore.GetOpenWithOptions());
            string processFileName;
            string processArguments;
            // The program path becomes the process file name, and the file path, wrapped in double
            // quotes, becomes the arguments, so a path with spaces stays one argument.
            OpenOperation.GetOpenFileWithProcessInfo(
                program.Path, file, out processFileName, out processArguments);

            Assert.Equal(new[] { "Editor", "E", "@file" }, new[] { program.Header, program.Shortcut, program.Arguments });
            Assert.Equal("/usr/bin/editor", processFileName);
            Assert.Equal("\"" + file + "\"", processArguments);
            Assert.Equal(new[] { "game@remote:8087" }, AnnotateOnServerDataStore.GetStoredServers("game@local:8087"));
            Assert.Empty(AnnotateOnServerDataStore.GetStoredServers("other@local:8087"));
        }

        [Fact]
        public void FilePlasticLinkOfAWorkspaceFileIsRecognizedAndReadBack()
        {
            // The space in 'main file.cs' must come back unescaped from GetPathFromUri.
            string file = WriteFile(Path.Combine("src", "main file.cs"), "class A { }");
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(mWkInfo);

            // The link is built for changeset '3' with no branch, so reading it back yields that
            // changeset, a null branch, the path from the workspace root and the same rep spec.
            string link = GluonGui.WorkspaceWindow.Views.GetFilePlasticLink.From(
                mWkInfo.ClientPath, repSpec, "3", file);

            Assert.True(IsFilePlasticLink.FromArgs(link));
            // A repository link on the same server, with no file in it, is not a file link.
            Assert.False(IsFilePlasticLink.FromArgs("plastic://" + repSpec.Server + "/repos/game"));

            Uri uri = new Uri(link);
            Assert.Equal("/src/main file.cs", IsFilePlasticLink.GetPathFromUri(uri));
            Assert.Equal("3", IsFilePlasticLink.GetChangesetFromUri(uri));
            Assert.Null(IsFilePlasticLink.GetBranchFromUri(uri));
            Assert.Equal(repSpec.ToString(), CreateRepSpecFromUri.GetRepSpecFromUri(uri).ToString());
        }

        [Fact]
        public void GluonSearchFindsPrivateItemsOnlyWhenAskedAndSortsThem()
        {
            WriteFile(Path.Combine("src", "Main.cs"), "class Main { }");
            // Only src/Main.cs is checked in; Helper.cs and docs/main.md, written afterwards, stay
            // private.
            Codice.CM.WorkspaceServer.WorkspaceOperations.Checkin(mWkInfo, new[] { mWkInfo.ClientPath }, "main");
            WriteFile(Path.Combine("src", "util", "Helper.cs"), "class Helper { }");
            WriteFile(Path.Combine("docs", "main.md"), "# main");

            SearchProviderFactory factory = new SearchProviderFactory(mWkInfo);
            factory.SetSearchProvider(new LocalConfigurationTreeNodeSearcher(mWkInfo));

            // 'main*' matches both Main.cs and main.md, so the match ignores case; excluding
            // private items leaves only the checked-in Main.cs.
            List<ConfigurationTreeSearchResult> controlled = Search(
                factory.GetSearchProvider(SearchType.ExcludePrivate), "main*");
            List<ConfigurationTreeSearchResult> all = Search(
                factory.GetSearchProvider(SearchType.IncludePrivate), "main*");
            // Sorted on the container-folder column, the results read Main.cs from src, then
            // main.md from docs.
            all.Sort(new SearchResultsComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.ContainerFolderColumn), false));

            Assert.Equal(new[] { "Main.cs" }, controlled.ConvertAll(r => r.Name));
            // A configuration model refreshed over the workspace has its own search provider,
            // which also finds only the controlled Main.cs.
            ConfigurationTreeModel configuration = new ConfigurationTreeModel(mWkInfo,
                Fake<IProgressControls>.Create(), Fake<ConfigurationTreeModel.IConfigurationTree>.Create());
            configuration.Refresh(null, null);
            Assert.Equal(new[] { "Main.cs" }, Search(configuration.SearchProvider, "main*").ConvertAll(r => r.Name));
            // Controlled, not checked-out results offer update, checkout and lock-and-checkout.
            Assert.Equal(
                SearchResultsMenuOperations.Update | SearchResultsMenuOperations.Checkout |
                SearchResultsMenuOperations.LockAndCheckout,
                SearchResultsMenuUpdater.GetAvailableMenuOperations(SelectedSearchResultsInfo.Build(mWkInfo, controlled)));
            Assert.Equal(new[] { "Main.cs", "main.md" }, all.ConvertAll(r => r.Name));
            // Parameters[0] holds each result's container folder.
            Assert.Equal(new[] { "src", "docs" }, all.ConvertAll(r => r.Parameters[0]));
            Assert.Equal(
                new[] { "Helper.cs" },
                Search(factory.GetSearchProvider(SearchType.IncludePrivate), Path.Combine("src", "util", "*"))
                    .ConvertAll(r => r.Name));

            // Once a private item is in the selection, no menu operation is left.
            SelectedSearchResultsInfo info = SelectedSearchResultsInfo.Build(mWkInfo, all);
            Assert.True(info.IsAnyPrivateSelected);
            Assert.Equal(SearchResultsMenuOperations.None, SearchResultsMenuUpdater.GetAvailableMenuOperations(info));
        }

        [Fact]
        public void SearchMenuOffersCheckinAndUndoForCheckedoutFiles()
        {
            // Built by hand: two selected results, all of them checked out.
            SelectedSearchResultsInfo checkedout = new SelectedSearchResultsInfo
            {
                SelectedCount = 2, IsAnyCheckedoutSelected = true, IsCheckedoutEverySelected = true
            };

            // Checked-out selections offer update, checkin and undo checkout, without checkout.
            Assert.Equal(
                SearchResultsMenuOperations.Update | SearchResultsMenuOperations.Checkin |
                SearchResultsMenuOperations.UndoCheckout,
                SearchResultsMenuUpdater.GetAvailableMenuOperations(checkedout));
        }

        /// <summary>
        /// Returns the results the collector has received by the time StartSearch returns.
        /// </summary>
        static List<ConfigurationTreeSearchResult> Search(ISearchProvider provider, string pattern)
        {
            SearchResultsCollector collector = new SearchResultsCollector();
            provider.StartSearch(pattern, collector);
            return collector.Results;
        }

        /// <summary>
        /// Gathers every notified result and never asks the search to cancel.
        /// </summary>
        class SearchResultsCollector : ISearchNotifier
        {
            internal readonly List<ConfigurationTreeSearchResult> Results =
                new List<ConfigurationTreeSearchResult>();

            bool ISearchNotifier.IsCancelled()
            {
                return false;
            }

            void ISearchNotifier.NotifySearchResult(PathSearchResult result)
            {
                // The cast throws InvalidCastException if a provider notifies any other
                // PathSearchResult type.
                Results.Add((ConfigurationTreeSearchResult)result);
            }
        }

        [Fact]
        public void BrowseRepositoryShowsAChangesetTreeAndDownloadsItsRevisions()
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(mWkInfo);
            // Checks in straight on the server: '/src', given null content, is the folder, and the
            // other two entries are files.
            long changeset = CheckinToServer(repSpec, new Dictionary<string, string>
            {
                { "/src", null }, { "/src/Main.cs", "class Main { }" }, { "/readme.txt", "hello" }
            });

            BrowseRepositoryView view = new BrowseRepositoryView();
            FillBrowseRepositoryView filler = new FillBrowseRepositoryView();
            // FillView hands its tree to view.UpdateTree; queued branches are loaded before the
            // tree is read.
            filler.FillView(mWkInfo, repSpec, changeset, view, new ProgressControls());
            filler.LoadQueuedBranches(view);

            BrowseRepositoryTreeNode root = view.Tree.GetRootNode();
            // Returns the node for the path, or null when the path is not in the tree.
            BrowseRepositoryTreeNode main = BrowseRepositoryTree.SearchChildByExpanding(root, "/src/Main.cs");
            Assert.Equal(Path.Combine("src", "Main.cs"), main.RelativePath);
            Assert.Null(BrowseRepositoryTree.SearchChildByExpanding(root, "/src/Nope.cs"));
            // Column texts for Main.cs: its name, the 14-byte length of 'class Main { }', the
            // changeset and the branch.
            Assert.Equal(
                new[] { "Main.cs", "14 bytes", changeset.ToString(), "/main" },
                new[] { PlasticLocalization.Name.ItemColumn, PlasticLocalization.Name.SizeColumn,
                        PlasticLocalization.Name.ChangesetColumn, PlasticLocalization.Name.BranchColumn }
                    .Select(column => BrowseRepositoryInfoView.GetColumnText(
                        main.Node, repSpec, PlasticLocalization.GetString(column))));

            List<BrowseRepositoryTreeNode> children = new List<BrowseRepositoryTreeNode>(root.Children);
            // Sorted on the item column, src comes before readme.txt, even though 'readme.txt' is
            // earlier by name.
            children.Sort(new BrowseRepositoryTreeNodeComparer(
                PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn)));
            Assert.Equal(new[] { "src", "readme.txt" }, children.Select(child => child.Node.Name));

            string savedPath = Path.Combine(mTempFolder, "saved.cs");
            // Writes the revision's content to savedPath.
            SaveRevisionOperation.SaveRevision(repSpec, savedPath, main.Node.RevInfo, new ProgressControls());
            Assert.Equal("class Main { }", File.ReadAllText(savedPath));

            // With IsUnitTesting set, the opened revision is read back from the temp folder as
            // Main_<changeset>.cs. That file lies outside mTempFolder, so the test deletes it
            // itself.
            OpenOperation.IsUnitTesting = true;
            OpenRevisionOperation.Open(new List<RepositorySpec> { repSpec }, new List<TreeNode> { main.Node });
            string downloaded = Path.Combine(Path.GetTempPath(), "Main_" + changeset + ".cs");
            Assert.Equal("class Main { }", File.ReadAllText(downloaded));
            File.Delete(downloaded);
        }

        [Fact]
        public void GluonUndeleteListsRemovedItemsAndRestoresOne()
        {
            // Checks in docs/a.txt and b.txt, then deletes a.txt and checks in the removal, whose
            // changeset id is kept in removal.
            string file = WriteFile(Path.Combine("docs", "a.txt"), "alpha");
            WriteFile("b.txt", "beta");
            CheckinWorkspace();
            File.Delete(file);
            long removal = CheckinWorkspace();

            // Items deleted by the current user since yesterday; only docs/a.txt qualifies.
            DeletedItems.DataList deleted = DeletedItems.Get(
                mWkInfo,
                PlasticLocalization.GetString(PlasticLocalization.Name.MeOwnerOption),
                DateTime.Today.AddDays(-1));

            DeletedItems.Data item = Assert.Single(deleted.Items);
            Assert.Equal(
                new[] { "/docs/a.txt", Environment.UserName, "/main", removal.ToString() },
                new[] { item.CmPath, item.Owner, item.BranchName, item.Changeset.ToString() });
            // A single undelete selection offers both undelete and undelete to this path.
            Assert.Equal(
                UndeleteMenu.Operations.Undelete | UndeleteMenu.Operations.UndeleteToThisPath,
                UndeleteMenu.GetAvailableOperations(new UndeleteMenu.SelectedGroupInfo
                {
                    IsUndeleteSelection = true, SelectedCount = 1
                }));

            RemovedRealizationInfo removed = item.GetRemovedRealizationInfo();
            // Maps the removed item back into the workspace: docs/a.txt under the client path.
            string restorePath = UndeleteOperation.GetRestorePath(mWkInfo, removed);
            bool finishedOk = false;
            Exception error = null;
            // The third callback receives any error and the fourth marks completion.
            UndeleteOperation.Undelete(deleted.RepSpec, removed, restorePath,
                message => { }, () => { }, ex => error = ex, () => finishedOk = true);

            Assert.True(finishedOk);
            Assert.Equal(Path.Combine(mWkInfo.ClientPath, "docs", "a.txt"), restorePath);
            Assert.Equal("alpha", File.ReadAllText(restorePath));

            // Repeating the undelete once the file is back reports an error through the error
            // callback.
            UndeleteOperation.Undelete(deleted.RepSpec, removed, restorePath,
                message => { }, () => { }, ex => error = ex, () => { });
            Assert.NotNull(error);
        }

        [Fact]
        public void NewNameValidationRefusesEmptySameAndExistingNames()
        {
            WriteFile("taken.txt", "x");
            string parent = mWkInfo.ClientPath;

            // An empty name, an unchanged name and a name already on disk each give their own
            // message; a free name gives null.
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ItemNameEmpty),
                ValidateNewName(new NewNameData("a.txt", string.Empty, parent, false)));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ProvideDifferentItemName),
                ValidateNewName(new NewNameData("a.txt", "a.txt", parent, false)));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.ItemExists, "taken.txt"),
                ValidateNewName(new NewNameData("a.txt", "taken.txt", parent, false)));
            Assert.Null(ValidateNewName(new NewNameData("a.txt", "b.txt", parent, false)));
        }

        [Fact]
        public void FilterPatternsOperationWritesAndRemovesIgnoreRules()
        {
            string log = WriteFile(Path.Combine("bin", "build.log"), "log");
            string source = WriteFile("main.cs", "class A { }");
            // DispatchProxy builds an IWorkspaceWindow whose calls are all logged by
            // RecordingProxy.
            IWorkspaceWindow window = DispatchProxy.Create<IWorkspaceWindow, RecordingProxy>();

            // Result = true stands for the user's confirmation; Add writes '*.log' as the only
            // line of ignore.conf at the workspace root.
            AddFilesFilterPatternsOperation.Run(mWkInfo, window, FilterTypes.Ignored, FilterOperationType.Add,
                new FilterRulesConfirmationData(false, new[] { "*.log" }) { Result = true }, null);

            Assert.Equal(new[] { "*.log" }, File.ReadAllLines(Path.Combine(mWkInfo.ClientPath, "ignore.conf")));
            Assert.True(FilterManager.Get().GetIgnoredFilter().IsIgnored(log));
            Assert.False(FilterManager.Get().GetIgnoredFilter().IsIgnored(source));
            // The window is asked to refresh the items view, then the browse-repository view.
            Assert.Equal(
                new[] { "RefreshView:ItemsView", "RefreshView:BrowseRepositoryView" },
                ((RecordingProxy)(object)window).Calls);

            // Remove takes the same rule out again, so build.log is no longer ignored.
            AddFilesFilterPatternsOperation.Run(mWkInfo, window, FilterTypes.Ignored, FilterOperationType.Remove,
                new FilterRulesConfirmationData(false, new[] { "*.log" }) { Result = true }, null);
            Assert.False(FilterManager.Get().GetIgnoredFilter().IsIgnored(log));
        }

        [Fact]
        public void XlinkExpansionRuleFollowsTheWorkspaceBranchAndRoundTrips()
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(mWkInfo);
            // Repository 'engine' on the same server is the xlink target, and the head changeset
            // of its main branch is where the rule points.
            RepositoryInfo target = Plastic.API.CreateRepository(repSpec.Server, "engine");
            BranchInfo targetMain = Plastic.API.GetMainBranch(target.GetRepSpec());
            ChangesetInfo targetHead = Plastic.API.GetChangesetInfoFromId(target.GetRepSpec(), targetMain.Changeset);

            // The default rule maps the workspace branch /main to the target's main branch and is
            // flagged as a main-to-main rule.
            ExpansionRuleData rule = ExpansionRuleCreator.CreateDefaultRule(
                mWkInfo, target, targetHead, mWkInfo.ClientPath);

            Assert.Equal("/main", rule.SourceBranch.Name);
            Assert.Equal(targetMain.GUID, rule.DestinationBranch.GUID);
            Assert.True(rule.IsMainMainRuleCreated);

            ExpansionRulesDataConfigurator configurator = new ExpansionRulesDataConfigurator();
            configurator.AddRule(rule);
            // Reloading the stored rules against the target resolves the destination branch, shown
            // as /main@engine@<server>.
            List<ExpansionRuleData> loaded = ExpansionRulesDataLoader.GetExpansionRules(
                repSpec, target, configurator.GetExpansionRules());

            Assert.Equal(
                "/main@engine@" + repSpec.Server,
                ExpansionRuleInfoView.GetColumnText(Assert.Single(loaded), repSpec, target.GetRepSpec(),
                    PlasticLocalization.GetString(PlasticLocalization.Name.DestinationBranch)));
            // Looking the rule up by its source branch GUID returns the very instance added.
            Assert.Same(rule, configurator.GetSourceBranchRule(rule.SourceBranch.GUID));
        }

        [Fact]
        public void NewFileTakesAFreeNameAndIsSelectedInTheItemsView()
        {
            File.WriteAllText(Path.Combine(mWkInfo.ClientPath, "notes.txt"), "taken");
            // 'notes.txt' exists, so the first free name is 'notes.txt (1)', with the counter
            // after the extension.
            string name = NewOperation.GetAvailableName(mWkInfo.ClientPath, "notes.txt", false);
            Assert.Equal("notes.txt (1)", name);

            CallRecorder view;
            string path = Path.Combine(mWkInfo.ClientPath, name);
            // Returns the interface and hands back the recorder of the calls made on it.
            IItemsRefreshableView itemsView = CallRecorder.Create<IItemsRefreshableView>(out view);
            NewOperation.NewFile(null, itemsView, path, null);

            Assert.True(File.Exists(path));
            // The first argument of the first RefreshAndSelect call is a list holding just the new
            // file's path.
            Assert.Equal(new List<string> { path }, view.CallsTo("RefreshAndSelect")[0][0]);
            // 'docs' does not exist yet, so the name comes back unchanged.
            Assert.Equal("docs", NewOperation.GetAvailableName(mWkInfo.ClientPath, "docs", true));
            NewOperation.NewDirectory(null, itemsView, Path.Combine(mWkInfo.ClientPath, "docs"), null);
            Assert.True(Directory.Exists(Path.Combine(mWkInfo.ClientPath, "docs")));
        }

        [Fact]
        public void GluonConfigurationCheckFollowsTheLoadedAndCheckedChildren()
        {
            // The root is a loaded, checked directory; one child is checked but not loaded, the
            // other loaded but unchecked.
            ConfigurationTreeNode root = new ConfigurationTreeNode { IsDirectory = true, IsLoaded = true, IsChecked = true };
            ConfigurationTreeNode unloaded = new ConfigurationTreeNode { IsLoaded = true, IsChecked = false };
            ConfigurationTreeNode toLoad = new ConfigurationTreeNode { IsLoaded = false, IsChecked = true };
            root.AddChild(toLoad);

            // With only the checked child the check is full; adding the unchecked child makes the
            // update mode Manual and the check no longer full.
            Assert.True(ConfigurationTreeNodeCheck.IsFullCheck(root));
            root.AddChild(unloaded);
            Assert.Equal(DirectoryUpdateMode.Manual, ConfigurationTreeNodeCheck.GetDirectoryUpdateMode(root));
            Assert.False(ConfigurationTreeNodeCheck.IsFullCheck(root));

            // Check sizes: the unchecked file is Small, the checked but unloaded one Medium, and
            // the directory Big.
            Assert.Equal(ConfigurationTreeNodeCheck.Size.Small, ConfigurationTreeNodeCheck.GetCheckSize(unloaded));
            Assert.Equal(ConfigurationTreeNodeCheck.Size.Medium, ConfigurationTreeNodeCheck.GetCheckSize(toLoad));
            Assert.Equal(ConfigurationTreeNodeCheck.Size.Big, ConfigurationTreeNodeCheck.GetCheckSize(root));
        }

        /// <summary>
        /// Returns the error shown, or null. The assertion requires exactly one outcome, either the
        /// dialog closes or an error is shown, never both or neither.
        /// </summary>
        static string ValidateNewName(NewNameData data)
        {
            DialogCloser dialog = new DialogCloser();
            ErrorCollector progressControls = new ErrorCollector();
            NewNameValidation.AsyncValidation(data, dialog, progressControls);
            Assert.NotEqual(dialog.Closed, progressControls.Error != null);
            return progressControls.Error;
        }

        class DialogCloser : IPlasticDialogCloser
        {
            internal bool Closed;

            void IPlasticDialogCloser.CloseDialog()
            {
                Closed = true;
            }
        }

        /// <summary>
        /// Keeps the error message instead of letting the base class throw.
        /// </summary>
        class ErrorCollector : ProgressControls
        {
            internal string Error;

            public override void ShowError(string message)
            {
                Error = message;
            }
        }

        /// <summary>
        /// Logs each call as the method name, a colon and the comma-joined arguments, and returns
        /// null.
        /// </summary>
        public class RecordingProxy : DispatchProxy
        {
            internal readonly List<string> Calls = new List<string>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add(targetMethod.Name + ":" + string.Join(",", args));
                return null;
            }
        }

        [Fact]
        public void GluonExplorerCalculatesStatusAndSizesOfTheWorkspaceTree()
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(mWkInfo);
            // The server gains new.txt, which the workspace lacks, so the root reads as out of
            // date; locally a.txt is private and logs/x.log is ignored through ignore.conf.
            CheckinToServer(repSpec, new Dictionary<string, string> { { "/", null }, { "/new.txt", "new" } });
            WriteFile("a.txt", "hello");
            WriteFile(Path.Combine("logs", "x.log"), "log");
            WriteFile("ignore.conf", "*.log");

            StatusLoader status = null;
            CalculatedSizes sizes = null;
            // The callback hands over the computed status and sizes, which the test reads after
            // the call returns.
            new CalculatedFieldsUpdater(mWkInfo).UpdateStatusAndSize(false, false, new FsReader(),
                (calculatedStatus, calculatedSizes) => { status = calculatedStatus; sizes = calculatedSizes; });

            ConfigurationTreeNode root = Plastic.API.GetConfigurationTree(mWkInfo);
            List<ConfigurationTreeNode> children = Plastic.API.GetConfigurationTreeNodeChildren(
                mWkInfo, root.Mount, mWkInfo.ClientPath, false, new FsReader());
            ConfigurationTreeNode logs = children.Find(child => child.Name == "logs");
            ConfigurationTreeNode log = Assert.Single(Plastic.API.GetConfigurationTreeNodeChildren(
                mWkInfo, root.Mount, Path.Combine(mWkInfo.ClientPath, "logs"), false, new FsReader()));

            // The returned children are a.txt, ignore.conf and logs, in that order; new.txt from
            // the server is not among them.
            Assert.Equal(new[] { "a.txt", "ignore.conf", "logs" }, children.Select(child => child.Name));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.StatusOutOfDate), status.GetStatusStr(root));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.Private), status.GetStatusStr(children[0]));
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.StatusIgnored), status.GetStatusStr(log));
            // The root size adds up the files on disk: a.txt 5 + ignore.conf 5 + logs/x.log 3 = 13
            // bytes.
            Assert.Equal("13 bytes", sizes.GetSizeStr(root));
            Assert.Equal("3 bytes", sizes.GetSizeStr(logs));
            Assert.Equal("5 bytes", sizes.GetSizeStr(children[0]));
        }

        // A Gluon check-in of the workspace's changes.
        long CheckinWorkspace()
        {
            // Checks in everything under the client path with comment 'files' and returns the new
            // changeset id.
            string error = null;
            return Plastic.API.CreatePartialCheckinOperation(mWkInfo, new CheckinProgress(), false, false).Checkin(
                new[] { mWkInfo.ClientPath }, "files", null, null, null, ref error).CreatedChangesetId;
        }

        /// <summary>
        /// Checks in straight on the server on top of the head of /main. Each content is UTF-8
        /// encoded, with null kept as null, each path in removedPaths is dropped, and the new
        /// changeset id is returned.
        /// </summary>
        static long CheckinToServer(
            RepositorySpec repSpec, Dictionary<string, string> contents, params string[] removedPaths)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            BranchInfo main = repository.GetBranch("/main");

            Dictionary<string, byte[]> newContents = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, string> content in contents)
                newContents[content.Key] = content.Value == null ? null : Encoding.UTF8.GetBytes(content.Value);

            // Starting from the head tree keeps every untouched revision in the new changeset.
            Dictionary<string, RevisionInfo> tree = repository.GetTree(main.Changeset).GetRevisionsByPath();
            foreach (string removedPath in removedPaths)
                tree.Remove(removedPath);

            return repository.Checkin(main, "test data", Environment.UserName, tree, newContents).ChangesetId;
        }

        /// <summary>
        /// Keeps the tree handed over by FillView and ignores branch updates.
        /// </summary>
        class BrowseRepositoryView : FillBrowseRepositoryView.IUpdateView
        {
            internal BrowseRepositoryTree Tree;

            void FillBrowseRepositoryView.IUpdateView.UpdateTree(
                TreeContent treeContent, BrowseRepositoryTree browseRepositoryTree)
            {
                Tree = browseRepositoryTree;
            }

            void FillBrowseRepositoryView.IUpdateView.UpdateBranches()
            {
            }
        }

        /// <summary>
        /// Silent, except that ShowError throws, so an operation that reports a failure fails the
        /// test; it is virtual so ErrorCollector can keep the message instead.
        /// </summary>
        class ProgressControls : IProgressControls
        {
            public void ShowProgress(string message) { }
            public void HideProgress() { }
            public void ShowNotification(string message) { }
            public virtual void ShowError(string message) { throw new InvalidOperationException(message); }
            public void ShowWarning(string message) { }
            public void ShowSuccess(string message) { }
        }

        /// <summary>
        /// Creates any missing folders first, so nested relative paths work, and returns the full
        /// path.
        /// </summary>
        string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(mWkInfo.ClientPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        readonly string mTempFolder;
        readonly WorkspaceInfo mWkInfo;
    }
}

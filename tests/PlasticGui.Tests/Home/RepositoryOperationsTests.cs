/*
 * Drives RepositoryOperations through create, rename, delete and undelete, the combined
 * repository-and-workspace path, the validation dialogs and the filling of the repositories table.
 * The test class itself implements the callbacks: RefreshAndSelect stores the repository the
 * operations ask to select, Refresh counts full refreshes, and Confirm always agrees to delete.
 * Each step is then checked through mSelected, mRefreshes or the server's repository list. xUnit
 * creates a new instance for each test, so these fields start fresh in every test.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home;
using PlasticGui.WorkspaceWindow.Home.Repositories;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class RepositoryOperationsTests : IRefreshableView, IRepositoriesRefreshableView,
        RepositoryOperations.IConfirmDeleteRepository
    {
        [Fact]
        public async Task RepositoryIsCreatedRenamedDeletedAndUndeleted()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // The test object serves as both refreshable views; the last argument is left
                // null.
                RepositoryOperations operations = new RepositoryOperations(
                    this, this, env.ProgressControls, null);

                RepositoryCreationData creationData = new RepositoryCreationData("game", env.Server);
                // A free name passes validation, so the dialog is closed.
                RepositoryCreationValidation.AsyncValidation(creationData, env.ProgressControls, env.ProgressControls);
                Assert.True(env.ProgressControls.Closed);

                // Marks the dialog as accepted before the data is handed to the operation.
                creationData.Result = true;
                operations.CreateRepository(creationData);
                // Creation selects the new repository through RefreshAndSelect.
                Assert.Equal("game", mSelected.Name);

                // Renames the repository that creation selected, so this step depends on the
                // previous one.
                RepositoryRenameData renameData = new RepositoryRenameData(mSelected, "engine");
                renameData.Result = true;
                operations.RenameRepository(renameData);
                Assert.Equal("engine", mSelected.Name);

                IRepositoriesProvider provider = new LocalRepositoriesProvider();
                // true lists only live repositories; RepositoryListBuilder turns them into
                // repspecs shaped "name@server".
                IList repositories = provider.GetRepositories(env.Server, true);
                Assert.Equal(new[] { "engine@" + env.Server },
                    RepositoryListBuilder.GetRepositories(repositories, null).ConvertAll(r => r.ToString()));

                // Confirmation comes from this class and always agrees; exactly one full refresh
                // is expected after the delete.
                await operations.DeleteRepository(new List<RepositoryInfo> { mSelected }, this);
                Assert.Empty(Plastic.API.GetAllRepositories(env.Server, true));
                Assert.Equal(1, mRefreshes);

                // The false list includes the removed repository, and undeleting it makes "engine"
                // the only live repository again.
                operations.UndeleteRepository(Plastic.API.GetAllRepositories(env.Server, false));
                Assert.Equal("engine", Assert.Single(Plastic.API.GetAllRepositories(env.Server, true)).Name);
                Assert.Empty(env.GuiMessages.Errors);
            }
        }

        [Fact]
        public void RepositoryAndWorkspaceAreCreatedAndListedInTheDefaultProject()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                RepositoryOperations operations = new RepositoryOperations(
                    this, this, env.ProgressControls, null);
                string wkPath = Path.Combine(env.TempFolder, "wk");
                WorkspaceInfo created = null;

                // The callback receives the created workspace, which is checked through the
                // captured variable.
                operations.CreateRepositoryAndWorkspace(
                    new RepositoryCreationData("game", env.Server) { Result = true },
                    new WorkspaceCreationData("wk", wkPath, "game@" + env.Server, false, false) { Result = true },
                    wkInfo => created = wkInfo);

                Assert.Empty(env.GuiMessages.Errors);
                Assert.Equal("wk", created.Name);
                Assert.True(Directory.Exists(wkPath));

                // A repository named without a project prefix is expected to be listed in the
                // default project together with its workspace.
                ProjectInfo project = Assert.Single(GetProjectsAndRepositories.ForServer(env.Server, false, true));
                Assert.True(project.IsDefaultProject);
                RepositoryWithWorkspaces repository = Assert.Single(project.Repositories);
                Assert.Equal("game", repository.RepInfo.Name);
                Assert.Equal("wk", Assert.Single(repository.Workspaces).Info.Name);
            }
        }

        [Fact]
        public void AnExistingOrEmptyRepositoryNameIsRefused()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                RepositoryInfo game = Plastic.API.CreateRepository(env.Server, "game");
                Plastic.API.CreateRepository(env.Server, "engine");

                // All three validations fail, so the dialog is never closed and the errors build
                // up in call order.
                RepositoryCreationValidation.AsyncValidation(
                    new RepositoryCreationData("game", env.Server), env.ProgressControls, env.ProgressControls);
                RepositoryCreationValidation.AsyncValidation(
                    new RepositoryCreationData(string.Empty, env.Server), env.ProgressControls, env.ProgressControls);
                RepositoryRenameValidation.AsyncValidation(
                    new RepositoryRenameData(game, "engine"), env.ProgressControls, env.ProgressControls);

                Assert.False(env.ProgressControls.Closed);
                // Each message template has its {0} replaced by the conflicting name.
                Assert.Equal(new[]
                {
                    PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryNameAlreadyExists).Replace("{0}", "game"),
                    PlasticLocalization.GetString(PlasticLocalization.Name.EnterRepository),
                    PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryNameAlreadyExists).Replace("{0}", "engine"),
                }, env.ProgressControls.Errors);
            }
        }

        [Fact]
        public void RepositoriesTableIsFilledWithTheServersRepositories()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                Plastic.API.CreateRepository(env.Server, "game");
                Plastic.API.CreateRepository(env.Server, "engine");

                CallRecorder table;
                CallRecorder filterText;
                // CallRecorder.Create returns an implementation of the interface and hands out a
                // recorder of the calls made to it.
                IPlasticTable<RepositoryInfo> tableView = CallRecorder.Create<IPlasticTable<RepositoryInfo>>(out table);
                FillRepositoriesTable.IGetFilterText getFilterText =
                    CallRecorder.Create<FillRepositoriesTable.IGetFilterText>(out filterText);
                // Gives Get an empty string as its answer, so the fill reads an empty filter text.
                filterText.Answers["Get"] = string.Empty;
                IRepositoriesViewRefreshListener listener = Fake<IRepositoriesViewRefreshListener>.Create();

                new FillRepositoriesTable(new LocalRepositoriesProvider()).FillTable(
                    tableView, null, env.ProgressControls, listener,
                    new FillRepositoriesTable.SaveLastUsedServer(false), null, PlasticGui.Help.GuiHelp.ForPlastic(),
                    Fake<PlasticGui.Help.ShowHelp.IHelpPanel>.Create(), getFilterText, env.Server, false, false, false);

                // Exactly one FillEntriesAndSelectRows call is expected; its first argument is the
                // list of repositories shown.
                IList<RepositoryInfo> shown = (IList<RepositoryInfo>)Assert.Single(table.CallsTo("FillEntriesAndSelectRows"))[0];
                // Names are sorted before comparing because the table's order is not what this
                // test checks.
                Assert.Equal(new[] { "engine", "game" }, shown.Select(r => r.Name).OrderBy(n => n));
                Assert.Contains("OnViewRefreshed", Fake<IRepositoriesViewRefreshListener>.Of(listener).Calls);
            }
        }

        /// <summary>
        /// Counted so tests can check how many full refreshes an operation asked for.
        /// </summary>
        void IRefreshableView.Refresh()
        {
            mRefreshes++;
        }

        /// <summary>
        /// Stores the repository that later steps act on.
        /// </summary>
        void IRepositoriesRefreshableView.RefreshAndSelect(RepositoryInfo repInfo)
        {
            mSelected = repInfo;
        }

        /// <summary>
        /// Always agrees, so deletes go ahead without a prompt.
        /// </summary>
        Task<bool> RepositoryOperations.IConfirmDeleteRepository.Confirm(List<RepositoryInfo> repInfos)
        {
            return Task.FromResult(true);
        }

        RepositoryInfo mSelected;
        int mRefreshes;
    }
}

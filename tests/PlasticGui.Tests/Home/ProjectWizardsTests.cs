/*
 * Runs three creation wizards end to end. Each one builds its creation data, validates it, then
 * calls AsyncCreate or AsyncValidate with env.ProgressControls as both the progress sink and the
 * dialog closer. Success is judged by the dialog having been closed and no errors having been
 * recorded, then by reading back repositories, workspaces, sync views and configuration through
 * the static APIs. Assertions follow each Async call with no waiting, so they expect those calls
 * to have finished by the time they return here.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui.Configuration.CloudEdition;
using PlasticGui.Configuration.TeamEdition;
using PlasticGui.CreateSyncViewDialog;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.Sync;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class ProjectWizardsTests
    {
        [Fact]
        public void DistributedCloudProjectMakesALocalRepositoryAWorkspaceAndASyncView()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // Makes "local" the configured server, which is where the test expects the
                // project's local repository to be created.
                ConfigurationActions.SaveClientConfig("local", SEIDWorkingMode.NameWorkingMode, null, null);
                // The cloud repository the project is built from.
                Plastic.API.CreateRepository("acme@cloud", "game");

                // The assistant is given the current workspaces and sync views; the later
                // single-item assertions show that both lists start empty.
                DistributedCloudProjectUserAssistant assistant = new DistributedCloudProjectUserAssistant(
                    env.TempFolder, Plastic.API.GetAllWorkspacesArray(), Plastic.ConfigAPI.ReadSyncViews());
                // Picking the cloud repository is what the proposals read below are based on; the
                // remaining arguments are left empty or null.
                assistant.CloudRepositoryChanged("game@acme@cloud", string.Empty, string.Empty, string.Empty, null);

                // The proposed repository name, workspace name, workspace path and sync view name
                // are used unchanged.
                CloudProjectCreationData creationData = new CloudProjectCreationData(
                    "acme@cloud", "game", assistant.GetProposedLocalRepositoryName(),
                    assistant.GetProposedWorkspaceName(), assistant.GetProposedWorkspacePath(),
                    false, true, assistant.GetProposedSyncViewName());
                // An empty error string means validation found no problem.
                Assert.Equal(string.Empty, DistributedCloudProjectValidation.ValidateInput(creationData).GetErrorString());

                DistributedCloudProjectActions.AsyncCreate(creationData, env.ProgressControls, env.ProgressControls);

                Assert.Empty(env.ProgressControls.Errors);
                Assert.True(env.ProgressControls.Closed);
                Assert.True(Plastic.API.CheckRepositoryExists("local", "game"));
                // The workspace is bound to the local copy "game@local", not to the cloud
                // repository.
                Assert.Equal("game@local", Assert.Single(Plastic.API.GetAllWorkspaces()).RepSpec.ToString());
                SyncView syncView = Assert.Single(Plastic.ConfigAPI.ReadSyncViews());
                Assert.Equal(creationData.SyncViewName, syncView.Name);
                // Creating the project also stores the cloud server as the default cloud server in
                // the GUI configuration.
                Assert.Equal("acme@cloud", PlasticGuiConfig.Get().Configuration.DefaultCloudServer);
            }
        }

        [Fact]
        public void TeamProjectAndWorkspaceWizardsCreateOnTheConfiguredServer()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // The team wizard creates its repository on the configured server, which is set to
                // env.Server.
                ConfigurationActions.SaveClientConfig(env.Server, SEIDWorkingMode.NameWorkingMode, null, null);
                TeamProjectCreationData teamData = new TeamProjectCreationData();
                teamData.RepositoryName = "game";
                teamData.WorkspaceName = "wk";
                teamData.WorkspacePath = Path.Combine(env.TempFolder, "wk");
                Assert.True(StartNewTeamProjectValidation.ValidateInput(teamData).IsOk);

                StartNewTeamProjectActions.AsyncCreate(teamData, env.ProgressControls, env.ProgressControls);
                // Closed is not reset after this, so success of the second wizard is checked
                // through Errors and the workspace list instead.
                Assert.True(env.ProgressControls.Closed);

                WorkspaceCreationData wkData = new WorkspaceCreationData(
                    "wk2", Path.Combine(env.TempFolder, "wk2"), "game", false, false);
                Assert.True(CreateWorkspaceValidation.ValidateInput(wkData).IsOk);
                CreateWorkspaceActions.AsyncCreate(wkData, env.ProgressControls, env.ProgressControls);

                Assert.Empty(env.ProgressControls.Errors);
                // Both workspaces exist, listed in creation order.
                Assert.Equal(new[] { "wk", "wk2" }, Plastic.API.GetAllWorkspaces().ConvertAll(w => w.Info.Name));
                // Creating the second workspace also makes it the current workspace in the client
                // configuration.
                Assert.Equal(Path.Combine(env.TempFolder, "wk2"), ClientConfig.Get().GetClientConfigData().CurrentWorkspace);
            }
        }

        [Fact]
        public void SyncViewIsProposedValidatedAndRefusedWhenItsNameIsTaken()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // The same repository operations object is passed to the assistant and to
                // validation, so both see repositories created through it.
                CreateSyncViewRepositoryOperations repositories = new CreateSyncViewRepositoryOperations();
                repositories.CreateRepository("music@local");
                // Takes the sync view name that is reused later to test refusal.
                Plastic.ConfigAPI.CreateSyncView("Sync to music@local",
                    RepositorySpec.Parse("music@local"), RepositorySpec.Parse("other@local"));

                CreateSyncViewDialogUserAssistant assistant = new CreateSyncViewDialogUserAssistant(
                    Plastic.ConfigAPI.ReadSyncViews(), "local", "beta@cloud", repositories, "music@local");
                // On the first calculation the destination repository does not exist yet; after
                // creating it, CalculateData must run again so the proposals reflect it.
                assistant.CalculateData();
                Assert.True(assistant.NeedToCreateDestinationRepository());
                repositories.CreateRepository(assistant.GetRepSpecToBeCreated());
                assistant.CalculateData();

                SyncViewCreationData creationData = new SyncViewCreationData();
                creationData.SyncViewName = assistant.GetProposedSyncViewName();
                creationData.SourceRepSpec = assistant.GetSourceRepSpec();
                creationData.DestinationRepSpec = assistant.GetDestinationRepSpec();
                Assert.Equal(string.Empty, CreateSyncViewValidation.ValidateInput(creationData, repositories).GetErrorString());

                CreateSyncViewValidation.AsyncValidate(creationData, env.ProgressControls, env.ProgressControls);
                Assert.True(env.ProgressControls.Closed);
                // Validation leaves the destination repspec as "music@beta@cloud", the source
                // repository's name on the cloud server.
                Assert.Equal("music@beta@cloud", creationData.DestinationRepSpec);

                // Progress never clears Closed itself, so without this reset the following
                // assertion would still see the earlier close.
                env.ProgressControls.Closed = false;
                creationData.SyncViewName = "Sync to music@local";
                CreateSyncViewValidation.AsyncValidate(creationData, env.ProgressControls, env.ProgressControls);
                Assert.False(env.ProgressControls.Closed);
                // The duplicate name produces exactly one error, wrapped by
                // CloudProjectActions.CreateSyncViewError around the localized "already exists"
                // text.
                Assert.Equal(CloudProjectActions.CreateSyncViewError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.SyncViewNameAlreadyExists, "Sync to music@local")),
                    Assert.Single(env.ProgressControls.Errors));
            }
        }
    }
}

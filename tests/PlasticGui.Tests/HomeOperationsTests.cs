/*
 * Tests the home view's repository and workspace creation against a configuration folder that
 * belongs to one test. The constructor points PLASTIC_CONFIG_FOLDER and the GUI config file at a
 * fresh temporary folder, resets the cached GUI config and installs new Plastic.API and
 * Plastic.ConfigAPI statics. Dispose undoes each of these steps in turn and deletes the folder, so
 * state does not carry from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Home;
using PlasticGui.WorkspaceWindow.Home.Repositories;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// The Plastic API statics are shared process-wide, and xUnit does not run tests of the same
    /// collection in parallel.
    /// </summary>
    [Collection("PlasticAPI")]
    public class HomeOperationsTests : IDisposable
    {
        public HomeOperationsTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "plastichome-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mTempFolder);
            PlasticGuiConfig.SetConfigFile(Path.Combine(mTempFolder, PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE));
            PlasticGuiConfig.ResetForTesting();

            Plastic.API = new PlasticAPI();
            Plastic.ConfigAPI = new PlasticConfigAPI();
            // The GUID in the server name keeps the repositories of one test apart from those of
            // any other.
            mServer = "server-" + Guid.NewGuid().ToString("N") + ":8087";
        }

        public void Dispose()
        {
            Plastic.API = null;
            Plastic.ConfigAPI = null;
            PlasticGuiConfig.SetConfigFile(PlasticGuiConfig.PLASTIC_GUI_CONFIG_FILE);
            PlasticGuiConfig.ResetForTesting();
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void CreateRepositorySelectsTheNewRepositoryInTheView()
        {
            RepositoriesView view = new RepositoriesView();
            RepositoryCreationData data = new RepositoryCreationData("game", mServer);
            data.Result = true;

            // The same view object is passed for both view parameters, and the assertion reads
            // what its RefreshAndSelect stored.
            new RepositoryOperations(view, view, mProgress, null).CreateRepository(data);

            Assert.Equal("game@" + mServer, view.Selected.GetRepSpec().ToString());
            Assert.False(mProgress.InProgress);
        }

        [Fact]
        public void CreateWorkspaceMakesTheFolderAndRemembersItsRoot()
        {
            // The workspace needs an existing repository to point at, so one is created first.
            Plastic.API.CreateRepository(mServer, "game");
            string wkPath = Path.Combine(mTempFolder, "workspaces", "game");
            WorkspaceCreationData data = new WorkspaceCreationData(
                "game-wk", wkPath, "game@" + mServer, false, false);
            data.Result = true;

            WorkspaceInfo created = null;
            CreateWorkspace.ForHomeView(data, mProgress, wkInfo => created = wkInfo);

            Assert.Equal(wkPath, created.ClientPath);
            Assert.True(Directory.Exists(wkPath));
            // wkPath is <temp>/workspaces/game, so the expected default workspace root is its
            // parent, <temp>/workspaces.
            Assert.Equal(
                Path.GetDirectoryName(wkPath),
                PlasticGuiConfig.Get().Configuration.DefaultWorkspaceRoot);
        }

        /// <summary>
        /// View that keeps the repository passed to RefreshAndSelect in Selected; Refresh does
        /// nothing.
        /// </summary>
        class RepositoriesView : IRefreshableView, IRepositoriesRefreshableView
        {
            public RepositoryInfo Selected;

            public void Refresh() { }

            public void RefreshAndSelect(RepositoryInfo repInfo) { Selected = repInfo; }
        }

        readonly string mTempFolder;
        readonly string mServer;
        readonly RecordingProgressControls mProgress = new RecordingProgressControls();
    }
}

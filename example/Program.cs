/*
 * Drives the GUI library with no windows. The program points the configuration folder at a fresh
 * temporary directory and installs the API objects and the console message and progress sinks. It
 * then creates a repository and a workspace through the home-view operations, tries three branch
 * creations through the validation path, lists the repository's branches with a query, and removes
 * the temporary directory. The API and message setup comes first because every later step goes
 * through it.
 */
using System;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Home;
using PlasticGui.WorkspaceWindow.Home.Repositories;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;

namespace PlasticGuiExample
{
    class Program
    {
        static int Main()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
            string root = Path.Combine(Path.GetTempPath(), "plasticgui-example-" + Guid.NewGuid().ToString("N"));
            // This is set before any of the API objects below are constructed.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(root, "config"));

            Plastic.API = new PlasticAPI();
            Plastic.ConfigAPI = new PlasticConfigAPI();
            GuiMessage.Initialize(new ConsoleGuiMessage());
            IProgressControls progressControls = new ConsoleProgressControls();

            RepositoriesView repositoriesView = new RepositoriesView();
            RepositoryCreationData repCreationData = new RepositoryCreationData(
                "game", Plastic.ConfigAPI.GetClientConfServer());
            // With no dialog to fill it in, Result is set to true directly before the operation is
            // called.
            repCreationData.Result = true;
            // The same stub is passed for both view parameters; it records the repository given to
            // RefreshAndSelect.
            new RepositoryOperations(repositoriesView, repositoriesView, progressControls, null)
                .CreateRepository(repCreationData);
            // Selected is set only by RefreshAndSelect, so this line relies on the creation having
            // called it.
            RepositorySpec repSpec = repositoriesView.Selected.GetRepSpec();

            WorkspaceCreationData wkCreationData = new WorkspaceCreationData(
                "game-wk", Path.Combine(root, "game"), repSpec.ToString(), false, false);
            wkCreationData.Result = true;
            CreateWorkspace.ForHomeView(wkCreationData, progressControls, wkInfo =>
                Console.WriteLine("created workspace {0} at {1}", wkInfo.Name, wkInfo.ClientPath));

            BranchInfo main = Plastic.API.GetMainBranch(repSpec);
            // "task001" is requested twice and then "bad:name", so validation sees a repeated name
            // and a name containing a colon.
            CreateBranch(repSpec, main, "task001", progressControls);
            CreateBranch(repSpec, main, "task001", progressControls);
            CreateBranch(repSpec, main, "bad:name", progressControls);

            QueryResult branches = Plastic.API.FindQuery(repSpec, QueryConstants.BranchesQuery);
            Console.WriteLine("branches of " + repSpec + ":");
            // Result[0] is read as the list of BranchInfo rows.
            foreach (BranchInfo branch in branches.Result[0])
                Console.WriteLine("  {0} (changeset {1}, {2})", branch.Name, branch.Changeset, branch.Owner);

            // The recursive delete removes the workspace and configuration folders created under
            // the root.
            Directory.Delete(root, true);
            return 0;
        }

        /// <summary>
        /// Builds creation data on the parent's changeset and runs validation with a DialogCloser.
        /// The branch is created only when validation has closed the dialog.
        /// </summary>
        static void CreateBranch(
            RepositorySpec repSpec, BranchInfo parent, string name, IProgressControls progressControls)
        {
            BranchCreationData data = new BranchCreationData(
                repSpec, parent, parent.Changeset, name, "created by the example", null, false);

            DialogCloser dialog = new DialogCloser();
            BranchCreationValidation.AsyncValidation(data, dialog, progressControls);

            // Closed is read as soon as AsyncValidation returns, so a close that comes later is
            // not seen.
            if (!dialog.Closed)
                return;

            // The name and comment are read back from the creation data, not from the parameters.
            BranchInfo branch = Plastic.API.CreateChildBranch(repSpec, parent, data.BranchName, data.Comments);
            Console.WriteLine("created branch " + branch.Name);
        }

        class RepositoriesView : IRefreshableView, IRepositoriesRefreshableView
        {
            public RepositoryInfo Selected;

            public void Refresh() { }

            public void RefreshAndSelect(RepositoryInfo repInfo)
            {
                Selected = repInfo;
                Console.WriteLine("created repository " + repInfo.GetRepSpec());
            }
        }

        /// <summary>
        /// Records whether validation called CloseDialog.
        /// </summary>
        class DialogCloser : IPlasticDialogCloser
        {
            public bool Closed;

            public void CloseDialog()
            {
                Closed = true;
            }
        }
    }
}

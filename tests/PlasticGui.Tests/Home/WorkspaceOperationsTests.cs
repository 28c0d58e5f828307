/*
 * Tests WorkspaceOperations create, rename and delete, the refusals in workspace creation
 * validation, and DirectorySizeCalculator. The class acts as the refreshable view:
 * RefreshAndSelect stores the workspace each operation asks to select, so mSelected shows what
 * each step left selected, which is null after a delete.
 */
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.Home;
using PlasticGui.WorkspaceWindow.Home.Workspaces;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class WorkspaceOperationsTests : IWorkspacesRefreshableView
    {
        [Fact]
        public void WorkspaceIsCreatedRenamedAndDeleted()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                Plastic.API.CreateRepository(env.Server, "game");
                // The test object is the refreshable view; the last argument is left null.
                WorkspaceOperations operations = new WorkspaceOperations(this, env.ProgressControls, null);
                string wkPath = Path.Combine(env.TempFolder, "wk");

                WorkspaceCreationData creationData = new WorkspaceCreationData(
                    "wk", wkPath, "game@" + env.Server, false, false);
                // A free name and path pass validation, so the dialog is closed.
                WorkspaceCreationValidation.AsyncValidation(creationData, env.ProgressControls, env.ProgressControls);
                Assert.True(env.ProgressControls.Closed);

                // Marks the dialog as accepted before creating.
                creationData.Result = true;
                operations.CreateWorkspace(creationData);
                Assert.Equal("wk", mSelected.Name);

                WorkspaceRenameData renameData = new WorkspaceRenameData(mSelected, "main-wk");
                renameData.Result = true;
                // The rename is checked through the API's workspace list rather than through
                // mSelected.
                operations.RenameWorkspace(renameData);
                Assert.Equal("main-wk", Assert.Single(Plastic.API.GetAllWorkspaces()).Info.Name);

                // The delete removes the workspace from the list and clears the selection, but the
                // directory stays on disk.
                operations.DeleteWorkspace(new List<WorkspaceInfo> { mSelected });
                Assert.Empty(Plastic.API.GetAllWorkspaces());
                Assert.Null(mSelected);
                Assert.True(Directory.Exists(wkPath));
                Assert.Empty(env.GuiMessages.Errors);
            }
        }

        [Fact]
        public void AWorkspaceInsideAnotherOrWithAnExistingNameIsRefused()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                Plastic.API.CreateRepository(env.Server, "game");
                string wkPath = Path.Combine(env.TempFolder, "wk");
                Plastic.API.CreateWorkspace(wkPath, "wk", "game@" + env.Server);

                // A path inside an existing workspace is refused, and so is a reused name; neither
                // call closes the dialog, and the errors arrive in call order.
                WorkspaceCreationValidation.AsyncValidation(
                    new WorkspaceCreationData("other", Path.Combine(wkPath, "sub"), "game@" + env.Server, false, false),
                    env.ProgressControls, env.ProgressControls);
                WorkspaceCreationValidation.AsyncValidation(
                    new WorkspaceCreationData("wk", Path.Combine(env.TempFolder, "wk2"), "game@" + env.Server, false, false),
                    env.ProgressControls, env.ProgressControls);

                Assert.False(env.ProgressControls.Closed);
                Assert.Equal(new[]
                {
                    PlasticLocalization.GetString(PlasticLocalization.Name.WorkspacePathAlreadyUsed).Replace("{0}", Path.Combine(wkPath, "sub")),
                    PlasticLocalization.GetString(PlasticLocalization.Name.WorkspaceNameAlreadyExists).Replace("{0}", "wk"),
                }, env.ProgressControls.Errors);
            }
        }

        [Fact]
        public void DirectorySizeCountsTheFilesOfEverySubfolder()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                string folder = Path.Combine(env.TempFolder, "data");
                Directory.CreateDirectory(Path.Combine(folder, "sub"));
                // 1000 + 1048 = 2048 bytes, or 2 KB at 1024 bytes per KB, which the total reaches
                // only if the file in the subfolder is counted.
                File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[1000]);
                File.WriteAllBytes(Path.Combine(folder, "sub", "b.bin"), new byte[1048]);
                string size = null;

                // The formatted size reaches the callback; the new CancelToken is never cancelled.
                DirectorySizeCalculator.Calculate(folder, s => size = s, env.ProgressControls, new CancelToken());

                Assert.Equal("2 KB", size);
            }
        }

        /// <summary>
        /// Receives null after a delete, which the workspace test asserts.
        /// </summary>
        void IWorkspacesRefreshableView.RefreshAndSelect(WorkspaceInfo wkInfo)
        {
            mSelected = wkInfo;
        }

        WorkspaceInfo mSelected;
    }
}

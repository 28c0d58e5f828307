/*
 * Runs the cloud drive features end to end inside a HomeTestEnvironment: loading organizations,
 * creating and sharing a drive, proposing a free name, copying and deleting folders in the drive,
 * listing drive trees and deleting the drive. The test class itself implements the callback
 * interfaces those operations report through. Each callback stores its result in a field that
 * later assertions read. A second test checks the text of the force-sync commands written to a
 * command file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common.WebApi;
using Codice.CM.Common;
using Codice.CM.Common.Workspaces;
using Codice.Utils;
using PlasticGui.CloudDrive;
using PlasticGui.CloudDrive.Workspaces;
using PlasticGui.Configuration.TeamEdition;
using PlasticGui.WorkspaceWindow.Items;
using Xunit;

namespace PlasticGui.Tests.Home
{
    [Collection("PlasticAPI")]
    public class CloudDriveTests : FillCreateWorkspaceView.ICreateWorkspaceView, FillOrganizationsAndProjects.INotify,
        INotifyUpdatePaths, CopyPathsOperation.IAskUserForExistingFile, FillCloudWorkspaces.ICloudWorkspacesTree
    {
        [Fact]
        public void DriveIsCreatedSharedFilledAndDeleted()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                // A GUID keeps each run's organization name distinct. The cloud settings file
                // lists two users in that organization, and the client configuration logs in as
                // the first of them.
                string organization = "drive" + Guid.NewGuid().ToString("N") + "@cloud";
                File.WriteAllLines(UserConfigFolder.GetConfigFile("cloud.conf"),
                    new[] { "user alice@example.com secret " + organization,
                        "user carol@example.com pw " + organization });
                ConfigurationActions.SaveClientConfig(
                    organization, SEIDWorkingMode.LDAPWorkingMode, "alice@example.com", "secret");

                FillOrganizationsAndProjects.LoadOrganizations(
                    new PlasticWebRestApi(), Plastic.API, env.ProgressControls, this);
                Assert.Equal(new[] { organization }, mOrganizations);

                WorkspaceCreationData creationData = new WorkspaceCreationData(
                    organization, "photos", new List<SecurityMember>());
                creationData.Result = true;
                // The collaborator given at creation becomes the drive's single share.
                creationData.Collaborators = new List<SEID> { new SEID("bob") };
                WorkspaceInfo drive = null;
                CreateWorkspaceOperation.CreateWorkspace(creationData, Plastic.API, env.ProgressControls, wk => drive = wk);

                Assert.Equal("photos", drive.Name);
                RepositoryInfo driveRepository = Plastic.API.GetRepositoryInfo(Plastic.API.GetRepositorySpec(drive));
                WorkspaceShareInfo share = Assert.Single(Plastic.API.GetWorkspaceShares(organization, driveRepository.Id));
                Assert.Equal("bob", share.Collaborator.Data);
                // Sharing with one more member adds to the existing share instead of replacing it,
                // which gives two collaborators in order.
                WorkspaceShareOperations.ShareWorkspace(drive,
                    new List<SecurityMember> { new SecurityMember("carol@example.com", false) }, env.ProgressControls);
                Assert.Equal(new[] { "bob", "carol@example.com" }, Plastic.API.GetWorkspaceShares(
                    organization, driveRepository.Id).ConvertAll(collaborator => collaborator.Collaborator.Data));

                // The name "photos" is already taken by the new drive, so the proposed name gets a
                // "_2" suffix.
                FillCreateWorkspaceView.LoadWorkspaceName(organization, "photos", Plastic.API, env.ProgressControls, this);
                Assert.Equal("photos_2", mWorkspaceName);

                string source = Path.Combine(env.TempFolder, "album");
                Directory.CreateDirectory(Path.Combine(source, "empty"));
                File.WriteAllText(Path.Combine(source, "cat.txt"), "meow");
                // The test class is passed both as the path update notifier and as the
                // existing-file prompt, which answers Skip. The copy keeps the source folder name
                // and also creates the empty subfolder.
                CopyPathsOperation.CopyRecursivelyTo(new[] { source }, drive.ClientPath, drive.Name,
                    this, this, env.ProgressControls, null, null, true);
                Assert.Equal("meow", File.ReadAllText(Path.Combine(drive.ClientPath, "album", "cat.txt")));
                Assert.True(Directory.Exists(Path.Combine(drive.ClientPath, "album", "empty")));

                // The callback keeps only the user's own drives. The single tree is rooted at the
                // drive's folder and resolves paths relative to it.
                new FillCloudWorkspaces().LoadExpandedTrees(organization, null, this, env.ProgressControls);
                ExpandedTree driveTree = Assert.Single(mMyDrives);
                Assert.Equal(drive.ClientPath, driveTree.GetRootNode().GetFullPath());
                Assert.Equal("cat.txt", ExpandedTreeNode.GetName(driveTree.GetNodeFromRelativePath(
                    Path.Combine("album", "cat.txt"))));

                DeletePathsOperation.DeleteRecursively(new[] { Path.Combine(drive.ClientPath, "album") },
                    drive.Name, this, env.ProgressControls);
                Assert.False(Directory.Exists(Path.Combine(drive.ClientPath, "album")));

                bool deleted = false;
                // Deleting the drive runs the callback and leaves no cloud drive workspaces.
                DeleteWorkspaceOperation.DeleteWorkspace(drive, env.ProgressControls, () => deleted = true);
                Assert.True(deleted);
                Assert.Empty(Plastic.API.GetAllCloudDriveWorkspaces());
                // The copy and the recursive delete are the only calls given this class as
                // notifier, and between them they refresh the view twice.
                Assert.Equal(2, mRefreshes);
                Assert.Empty(env.GuiMessages.Errors);
            }
        }

        [Fact]
        public void ForceSyncCommandsNameTheOrganizationAndTheDrive()
        {
            // The command file goes in the temp folder under a unique name. The finally block
            // deletes it even when an assertion fails.
            string commandFile = Path.Combine(Path.GetTempPath(), "command-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The workspace command adds the repository id after the quoted organization, and
                // the organization command leaves the id out.
                CommandFile.RunForceSyncCommandForWorkspace(commandFile, "acme@cloud", new RepId(7));
                Assert.Equal("--force-sync --organization=\"acme@cloud\" --workspace-id=7",
                    CommandFile.ReadCommand(commandFile));

                CommandFile.RunForceSyncCommandForOrganization(commandFile, "acme@cloud");
                Assert.Equal("--force-sync --organization=\"acme@cloud\"", CommandFile.ReadCommand(commandFile));
            }
            finally
            {
                File.Delete(commandFile);
            }
        }

        void FillCreateWorkspaceView.ICreateWorkspaceView.WorkspaceNameRetrieved(string workspaceName)
        {
            mWorkspaceName = workspaceName;
        }

        void FillOrganizationsAndProjects.INotify.OrganizationsRetrieved(List<string> organizations)
        {
            mOrganizations = organizations;
        }

        void FillCloudWorkspaces.ICloudWorkspacesTree.ExpandedTreesRetrieved(
            List<ExpandedTree> myDrives, List<ExpandedTree> drivesSharedWithMe)
        {
            mMyDrives = myDrives;
        }

        void FillOrganizationsAndProjects.INotify.ProjectsRetrieved(List<string> projects)
        {
        }

        void INotifyUpdatePaths.RefreshViewSilently()
        {
            mRefreshes++;
        }

        /// <summary>
        /// Throwing here fails the test as soon as any operation reports path errors.
        /// </summary>
        void INotifyUpdatePaths.ShowErrors(string wkName, List<ErrorMessage> errors)
        {
            throw new InvalidOperationException("no errors expected");
        }

        /// <summary>
        /// Existing files are always skipped, and the choice is not applied to the remaining files.
        /// </summary>
        CopyPathsOperation.CopyAction CopyPathsOperation.IAskUserForExistingFile.Ask(
            string filePath, bool showApplyToAllCheckbox, out bool applyToAll)
        {
            applyToAll = false;
            return CopyPathsOperation.CopyAction.Skip;
        }

        string mWorkspaceName;
        List<ExpandedTree> mMyDrives;
        List<string> mOrganizations;
        int mRefreshes;
    }
}

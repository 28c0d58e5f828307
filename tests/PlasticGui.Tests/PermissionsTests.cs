/*
 * Tests the permissions dialog logic against an in-process PlasticAPI. Each test gets its own temp
 * folder, configuration folder, server name, repository "game" and workspace. Views implements
 * every view interface the logic calls back, links UsersGroupsViewLogic and PermissionsViewLogic
 * to itself, and records the table, paths, owner and apply-button state handed to it. OpenDialog
 * builds fresh logic every time, so reopening a dialog shows only what the previous one saved.
 * Tests save at server, secured-path, repository and branch level and then reopen to check
 * granted, denied and inherited permissions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Security;
using Xunit;

namespace PlasticGui.Tests
{
    /// <summary>
    /// The tests replace the static Plastic.API and a process-wide environment variable, so they
    /// run one after another with others in this collection.
    /// </summary>
    [Collection("PlasticAPI")]
    public class PermissionsTests : IDisposable
    {
        public PermissionsTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "permissions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            // Points configuration into the temp folder so Dispose removes it together with the
            // workspace.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));

            Plastic.API = new PlasticAPI();
            // A GUID in the server name gives each test a server name used by no other test.
            mServer = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(mServer, "game").GetRepSpec();
            mWkInfo = Plastic.API.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        public void Dispose()
        {
            // Clears the static API and the variable before deleting the folder, so later tests
            // start without them.
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void PermissionsAddedInTheDialogAreSavedOnTheServer()
        {
            // A null path with the server flag opens server-level permissions.
            Views views = OpenDialog(null, true, false);

            // Adds the user, selects it and denies Delete; selection has to come before
            // ChangePermission, which acts on the selected entry.
            views.UsersGroups.OnAddSeid(mAlice);
            views.Permissions.SetSelectedSeid(mAlice);
            views.Permissions.ChangePermission(
                views.Permissions.GetGuiPermission(Permissions.Delete), EnumPermissionType.epcDenied, true);
            views.Logic.SaveAndUpdate(null, null, null);

            // The owner shown is the current user, and saving disables the apply button.
            Assert.Equal(Environment.UserName, views.Owner);
            Assert.False(views.ApplyEnabled);

            // A fresh dialog reads back from the server: the added user gets Read, and Delete is
            // denied and not granted.
            SEIDPermissionInfo saved = OpenDialog(null, true, false).Table.GetSEIDPermissionInfo(mAlice);
            Assert.True(saved.IsGranted(Permissions.Read));
            Assert.True(saved.IsDenied(Permissions.Delete));
            Assert.False(saved.IsGranted(Permissions.Delete));
        }

        [Fact]
        public void SecuredPathInheritsTheServerPermissionsUnlessOverridden()
        {
            Views server = OpenDialog(null, true, false);
            server.UsersGroups.OnAddSeid(mAlice);
            server.Logic.SaveAndUpdate(null, null, null);

            Views path = OpenDialog("/src", false, false);
            // Selects the only secured-path entry for /src so the table shows that path's
            // permissions.
            path.Logic.OnSelectedPathChanged(Assert.Single(path.Paths.GetSecuredPaths("/src")));
            // Permissions saved at server level show up on the path as inherited grants.
            SEIDPermissionInfo inherited = path.Table.GetSEIDPermissionInfo(mAlice);
            Assert.True(inherited.HasGrantedInheritance(Permissions.Checkin));

            // The override is applied straight to the table entry rather than through the view
            // logic, so the entry is marked dirty here by hand.
            inherited.OverrideDeny(Permissions.Checkin);
            inherited.IsDirty = true;
            // Passes the paths waiting to be added, so saving creates the /src secured path along
            // with its permissions.
            path.Logic.SaveAndUpdate(path.Paths.SecuredPathsToAdd, null, null);

            // Exactly one secured path exists afterwards.
            SecuredPathInfo securedPath = Assert.Single(Plastic.API.GetAllSecuredPaths(mRepSpec));
            Assert.Equal("/src", securedPath.Path);
            Views reopened = OpenDialog("/src", false, false);
            reopened.Logic.OnSelectedPathChanged(securedPath);
            SEIDPermissionInfo overridden = reopened.Table.GetSEIDPermissionInfo(mAlice);
            Assert.True(overridden.IsOverrideDenied(Permissions.Checkin));
            Assert.False(overridden.IsGranted(Permissions.Checkin));
            // Only Checkin is overridden; Read is still granted.
            Assert.True(overridden.IsGranted(Permissions.Read));
        }

        [Fact]
        public void BranchInheritsTheRepositoryPermissionsUnlessOverridden()
        {
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
            // Passing the RepositoryInfo as the object opens repository-level permissions.
            Views repository = OpenDialog(null, false, false, repInfo);
            repository.UsersGroups.OnAddSeid(mAlice);
            repository.Logic.SaveAndUpdate(null, null, null);

            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            SEIDPermissionInfo inherited = OpenDialog(null, false, false, main).Table.GetSEIDPermissionInfo(mAlice);
            Assert.True(inherited.HasGrantedInheritance(Permissions.Checkin));

            Views branch = OpenDialog(null, false, false, main);
            SEIDPermissionInfo onBranch = branch.Table.GetSEIDPermissionInfo(mAlice);
            onBranch.OverrideDeny(Permissions.Checkin);
            onBranch.IsDirty = true;
            branch.Logic.SaveAndUpdate(null, null, null);

            SEIDPermissionInfo overridden = OpenDialog(null, false, false, main).Table.GetSEIDPermissionInfo(mAlice);
            Assert.True(overridden.IsOverrideDenied(Permissions.Checkin));
            Assert.False(overridden.IsGranted(Permissions.Checkin));
            Assert.True(overridden.IsGranted(Permissions.Read));
            // The repository still grants Checkin, so the deny applies only to the branch.
            Assert.True(OpenDialog(null, false, false, repInfo).Table.GetSEIDPermissionInfo(mAlice)
                .IsGranted(Permissions.Checkin));
        }

        [Fact]
        public void SecuredPathNamesAreChecked()
        {
            PathDialog dialog = new PathDialog();
            NewSecuredPathDialogLogic logic = new NewSecuredPathDialogLogic(
                dialog, Plastic.API.GetRepositoryInfo(mRepSpec), mWkInfo, mGuiMessage);

            // A path containing a colon is rejected with one error.
            dialog.Path = "src:bad";
            logic.OnOkButtonClick();
            // OnSecurePathDialogClose returns true after the rejected path and false after the
            // accepted one.
            Assert.True(logic.OnSecurePathDialogClose());
            Assert.Single(mGuiMessage.Errors);

            dialog.Path = "/src";
            logic.OnOkButtonClick();
            Assert.False(logic.OnSecurePathDialogClose());
        }

        [Fact]
        public void PermissionsTitleNamesTheObjectWithItsRepositoryAndServer()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(mRepSpec);
            // With a server of "server-<guid>:8087" this gives
            // "rep:game@repserver:server-<guid>:8087".
            string repServer = "rep:game@repserver:" + mServer;

            Assert.Equal("Permissions for: br:/main@" + repServer,
                PermissionsDialogTitle.GetTitle(mRepSpec, main, null, false));
            Assert.Equal("Permissions for: " + repServer,
                PermissionsDialogTitle.GetTitle(mRepSpec, repInfo, null, false));
            // A path puts "path:" and the path in front of the repository spec instead of the
            // branch.
            Assert.Equal("Permissions for: path:/src@" + repServer,
                PermissionsDialogTitle.GetTitle(mRepSpec, main, "/src", false));
            // The trailing true titles the dialog for the server alone, without object or
            // repository.
            Assert.Equal("Permissions for: repserver:" + mServer,
                PermissionsDialogTitle.GetTitle(mRepSpec, repInfo, null, true));
        }

        /// <summary>
        /// Tests read Table as soon as this returns, so they rely on InitializeControls calling
        /// FillUserGroupInfo.
        /// </summary>
        Views OpenDialog(string cmPath, bool bServerPermissions, bool bSecuredPaths, ObjectInfo objectInfo = null)
        {
            Views views = new Views(mGuiMessage);
            // Views serves all four view roles, and Logic is assigned after construction because
            // the logic needs the views first.
            views.Logic = new PermissionsDialogLogic(
                mWkInfo, mRepSpec, objectInfo, cmPath, mServer,
                views, views, views, views, null, mGuiMessage);
            views.Logic.InitializeControls(bServerPermissions, bSecuredPaths);
            return views;
        }

        /// <summary>
        /// Implements every view interface the dialog and its sub-logics use; most members do
        /// nothing, and the rest store values for assertions or forward calls between the two
        /// sub-logics.
        /// </summary>
        class Views :
            PermissionsDialogLogic.IPermissionsDialog,
            PermissionsDialogLogic.IUsersGroupsView,
            PermissionsDialogLogic.IPermissionsView,
            PermissionsDialogLogic.ISecuredPathsView,
            UsersGroupsViewLogic.IPermissionsView,
            UsersGroupsViewLogic.IUsersGroupsView,
            PermissionsViewLogic.IPermissionsView
        {
            internal Views(GuiMessage.IGuiMessage guiMessage)
            {
                // Both sub-logics get this object as their views, so calls between them go back
                // through it.
                UsersGroups = new UsersGroupsViewLogic(this, this, guiMessage);
                Permissions = new PermissionsViewLogic(this);
            }

            internal PermissionsDialogLogic Logic;
            internal readonly UsersGroupsViewLogic UsersGroups;
            internal readonly PermissionsViewLogic Permissions;
            internal PermissionsTable Table;
            internal PathsTable Paths;
            internal string Owner;
            internal bool ApplyEnabled;

            public void SetOwner(string owner) { Owner = owner; }
            public void EnableApplyButton() { ApplyEnabled = true; }
            public void DisableApplyButton() { ApplyEnabled = false; }
            public void ShowNothingToSaveLabel() { }
            public void HideNothingToSaveLabel() { }
            public void HidePathsPanel() { }

            /// <summary>
            /// Keeps the table for tests and gives it and the dialog logic to the users and groups
            /// logic.
            /// </summary>
            public void FillUserGroupInfo(
                string serverName, ObjectInfo objectInfo,
                PermissionsTable permissionsTable, PermissionsDialogLogic permissionsDialogLogic)
            {
                Table = permissionsTable;
                UsersGroups.Initialize(permissionsTable, permissionsDialogLogic);
            }

            public void CleanSeidsToAdd() { UsersGroups.CleanSeidsToAdd(); }

            public void Disable() { }

            public void FillPermissionsInfo(
                ObjectInfo objectInfo, PermissionsTable permissionTable, IList applicablePermissions,
                SEID owner, PermissionsDialogLogic permissionsDialogLogic)
            {
                Permissions.Initialize(permissionTable, applicablePermissions, owner, permissionsDialogLogic);
            }

            public void FillPathsInfo(
                RepositoryInfo repInfo, WorkspaceInfo wkInfo, PathsTable pathsTable,
                PermissionsDialogLogic permissionsDialogLogic,
                PermissionsDialogLogic.IPermissionsDialog permissionsDialog)
            {
                Paths = pathsTable;
            }

            public void ShowAddButton() { }
            public void HideAddButton() { }

            /// <summary>
            /// A seid selected in the users and groups logic is passed on to the permissions logic.
            /// </summary>
            public void SetSelectedSeid(SEID seid) { Permissions.SetSelectedSeid(seid); }
            public void FillSeids(ICollection seids) { }
            public void SelectFirstItem() { }
            public SEID GetSelectedSeid() { return UsersGroups.GetSelectedSeid(); }

            public void FillPermissions(List<PermissionData> permissions) { }
            public void ActivateInPanel() { }
            public void DeactivateInPanel() { }
            public void Invalidate() { }
            public void SetupButtonsState(bool grantAllEnabled, bool denyAllEnabled) { }
            public void UpdateGrantAllPushButtonState(bool areAllGrantedOn) { }
            public void UpdateDenyAllPushButtonState(bool areAllDeniedOn) { }
        }

        /// <summary>
        /// Keeps the path text in a field; browsing with the path explorer returns null.
        /// </summary>
        class PathDialog : NewSecuredPathDialogLogic.INewSecuredPathDialog
        {
            internal string Path;

            public void SetPathText(string text) { Path = text; }
            public string GetPathText() { return Path; }

            public string SelectPathUsingPathExplorer(
                BranchInfo mainBranch, RepositoryInfo repInfo, WorkspaceInfo wkInfo)
            {
                return null;
            }
        }

        readonly string mTempFolder;
        readonly string mServer;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
        /// <summary>
        /// Security identifier of the user the tests add and inspect.
        /// </summary>
        readonly SEID mAlice = new SEID("alice");
        /// <summary>
        /// Records GUI messages so tests can count the errors reported.
        /// </summary>
        readonly RecordingGuiMessage mGuiMessage = new RecordingGuiMessage();
    }
}

/*
 * Checks the workspace window's top bar against a real repository and workspace made fresh for
 * every test. The constructor creates a temporary folder and points PLASTIC_CONFIG_FOLDER and the
 * GUI config file at it. It then installs a new PlasticAPI as Plastic.API and creates repository
 * 'game' on a uniquely named server, plus a workspace 'wk' on it. Each test feeds that workspace
 * to the info-bar updater, the recent-workspaces list or the two classified branch lists, and
 * reads the results back, partly through the nested Panels recorder. Dispose clears the
 * process-wide settings and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Topbar;
using Xunit;

using BranchesList = PlasticGui.WorkspaceWindow.BranchesList;
using TopbarBranchesList = PlasticGui.WorkspaceWindow.Topbar.WorkingObjectInfo.BranchesList;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which these need because Plastic.API
    /// and the environment variable are process-wide.
    /// </summary>
    [Collection("PlasticAPI")]
    public class TopbarTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs before each one; the GUID
        /// in the folder and server names keeps runs apart.
        /// </summary>
        public TopbarTests()
        {
            mTempFolder = Path.Combine(Path.GetTempPath(), "topbar-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mTempFolder);
            // Set before the config file is chosen and the API is created, so both work under the
            // temporary folder.
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", Path.Combine(mTempFolder, "config"));
            PlasticGuiConfig.SetConfigFile("plasticgui.conf");

            Plastic.API = new PlasticAPI();
            // The random prefix gives each test a server of its own, so repository 'game' can be
            // created fresh every time.
            mServer = "server-" + Guid.NewGuid().ToString("N") + ":8087";
            mRepSpec = Plastic.API.CreateRepository(mServer, "game").GetRepSpec();
            mWkInfo = Plastic.API.CreateWorkspace(Path.Combine(mTempFolder, "wk"), "wk", mRepSpec.ToString());
        }

        /// <summary>
        /// Runs after every test: it resets the config file, the static API and the variable, then
        /// deletes the folder recursively with the workspace inside.
        /// </summary>
        public void Dispose()
        {
            PlasticGuiConfig.SetConfigFile(null);
            Plastic.API = null;
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", null);
            Directory.Delete(mTempFolder, true);
        }

        [Fact]
        public void InfoBarShowsTheWorkingBranchItsCommentAndTheUser()
        {
            Panels panels = new Panels();

            // One Panels object stands in for all three panel interfaces, so a single call fills
            // every field the test reads.
            UpdateWorkspaceInfoBar.Update(mWkInfo, panels, panels, panels);

            // A new workspace sits on /main, so the working object is the branch /main of 'game'
            // on this test's server.
            Assert.Equal(new[] { "Branch", "/main", "game", mServer }, panels.WorkingObject);
            // Empty rather than null, which shows UpdateComment was called with bFailed false.
            Assert.Equal(string.Empty, panels.Comment);
            Assert.Equal(new[] { "wk", mWkInfo.ClientPath }, panels.Workspace);
            // Exactly one user is reported: the current OS user, flagged as admin.
            UpdateWorkspaceInfoBar.UserInfo user = Assert.Single(panels.Users);
            Assert.Equal(Environment.UserName, user.UserName);
            Assert.True(user.IsAdmin);
            Assert.Equal(
                PlasticLocalization.GetString(PlasticLocalization.Name.StatusInfo, "branch", "/main", mRepSpec.ToString()),
                WorkspaceStatusString.Get(mWkInfo));
            // Given the localized branch label, '/main' shortens to 'main'.
            Assert.Equal("main", GetShorten.ObjectName("/main", PlasticLocalization.GetString(PlasticLocalization.Name.Branch)));
        }

        [Fact]
        public void RecentWorkspacesKeepTheirOrderAcrossLists()
        {
            // A second workspace on the same repository gives the recent list two entries to
            // order.
            WorkspaceInfo other = Plastic.API.CreateWorkspace(
                Path.Combine(mTempFolder, "other"), "other", mRepSpec.ToString());
            List<WorkspaceInfo> available = new List<WorkspaceInfo> { mWkInfo, other };

            // The list gets its own copy, so nothing it does to its input can touch the list given
            // to the reloaded instance.
            RecentWorkspacesList recent = new RecentWorkspacesList(5, new List<WorkspaceInfo>(available));
            // Adding 'other' puts it ahead of 'wk'; Save persists that order, and a new instance
            // built from the same workspaces reads back other, wk.
            recent.Add(other);
            recent.Save();

            RecentWorkspacesList reloaded = new RecentWorkspacesList(5, available);

            Assert.Equal(new[] { "other", "wk" }, reloaded.AsList().ConvertAll(wk => wk.Name));
        }

        [Fact]
        public void BranchListsSplitMainRecentAndOtherBranches()
        {
            BranchInfo main = Plastic.API.GetMainBranch(mRepSpec);
            BranchInfo task1 = Plastic.API.CreateChildBranch(mRepSpec, main, "task001", "menu");
            BranchInfo task2 = Plastic.API.CreateChildBranch(mRepSpec, main, "task002", "level");
            List<BranchInfo> branches = new List<BranchInfo> { main, task1, task2 };

            // The two lists get different recent GUIDs: task002 for this one, task001 for the
            // top-bar one.
            BranchesList.ClassifiedBranchesList list = new BranchesList.ClassifiedBranchesList(
                new List<BranchInfo>(branches), new List<Guid> { task2.GUID }, main.GUID);
            TopbarBranchesList.ClassifiedBranchesList topbarList = new TopbarBranchesList.ClassifiedBranchesList(
                new List<BranchInfo>(branches), new List<Guid> { task1.GUID }, main.GUID);
            // 'menu' is the text given when task001 was created. Filtering on it leaves only
            // task001 among the other branches and hides both the main branch and the secondary
            // group.
            list.ApplyFilter(new Filter("menu"));

            Assert.False(list.IsMainBranchVisible);
            Assert.False(list.AreSecondaryBranchesVisible);
            Assert.Equal(task1.Name, Assert.Single(list.OtherBranches).Name);
            // The unfiltered top-bar list splits by the GUIDs passed in: main by main.GUID,
            // task001 as recent, task002 as other.
            Assert.Equal(main.GUID, topbarList.MainBranch.GUID);
            Assert.Equal(task1.Name, Assert.Single(topbarList.RecentBranches).Name);
            Assert.Equal(task2.Name, Assert.Single(topbarList.OtherBranches).Name);
        }

        /// <summary>
        /// Records whatever the updater pushes into each panel so the test can assert on it.
        /// </summary>
        class Panels :
            UpdateWorkspaceInfoBar.IWorkspaceInfoPanel,
            UpdateWorkspaceInfoBar.IWorkingObjectInfoPanel,
            UpdateWorkspaceInfoBar.IUsersInfoPanel
        {
            internal string[] Workspace;
            internal string[] WorkingObject;
            internal string Comment;
            internal List<UpdateWorkspaceInfoBar.UserInfo> Users;

            void UpdateWorkspaceInfoBar.IWorkspaceInfoPanel.UpdateInfo(string workspaceName, string workspacePath)
            {
                Workspace = new[] { workspaceName, workspacePath };
            }

            void UpdateWorkspaceInfoBar.IWorkingObjectInfoPanel.UpdateInfo(
                string objectType, string objectName, string repositoryName, string serverName)
            {
                WorkingObject = new[] { objectType, objectName, repositoryName, serverName };
            }

            public void UpdateComment(string comment, bool bFailed)
            {
                // A failed comment load is kept as null, so a test can tell it from a successful
                // empty comment.
                Comment = bFailed ? null : comment;
            }

            public void SetUsers(List<UpdateWorkspaceInfoBar.UserInfo> users)
            {
                Users = users;
            }
        }

        readonly string mTempFolder;
        readonly string mServer;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
    }
}

/*
 * Fills the workspace top bar. One chain loads the workspace's selector data in the background and
 * shows the workspace name and path plus the working object. It then starts a second background
 * load for that object's comment. A separate chain resolves the current user and admin flag.
 * Failures stop a chain: workspace info displays the error and goes no further, the comment panel
 * shows a fixed failure text, and the user panel is left unchanged.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public static class UpdateWorkspaceInfoBar
    {
        /// <summary>
        /// Immutable snapshot of one user line: the name, the server profile used, and the admin
        /// flag.
        /// </summary>
        public class UserInfo
        {
            public string UserName { get; private set; }
            public ServerProfile ServerProfile { get; private set; }
            public bool IsAdmin { get; private set; }

            public UserInfo(
                string userName,
                ServerProfile serverProfile,
                bool isAdmin)
            {
                UserName = userName;
                ServerProfile = serverProfile;
                IsAdmin = isAdmin;
            }
        }

        public interface IWorkspaceInfoPanel
        {
            void UpdateInfo(string workspaceName, string workspacePath);
        }

        public interface IWorkingObjectInfoPanel
        {
            void UpdateInfo(string objectType, string objectName, string repositoryName, string serverName);
            void UpdateComment(string comment, bool bFailed);
        }

        public interface IUsersInfoPanel
        {
            void SetUsers(List<UserInfo> users);
        }

        public static void Update(
            WorkspaceInfo wkInfo,
            IWorkspaceInfoPanel workspaceInfoPanel,
            IWorkingObjectInfoPanel workingObjectInfoPanel,
            IUsersInfoPanel usersInfoPanel)
        {
            UpdateWorkspaceInfo(wkInfo, workspaceInfoPanel, workingObjectInfoPanel);
            // Client configuration is read here and handed to the background user lookup as a
            // fallback source for the server profile.
            UpdateUsers(wkInfo, usersInfoPanel, ClientConfig.Get().GetClientConfigData());
        }

        public static void UpdateWorkspaceInfo(
            WorkspaceInfo wkInfo,
            IWorkspaceInfoPanel workspaceInfoPanel,
            IWorkingObjectInfoPanel workingObjectInfoPanel)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            WorkspaceStatusString.Data wkStatusData =
                WorkspaceStatusString.Data.BuildUnknown(wkInfo);

            waiter.Execute(
                delegate ()
                {
                    // Temporary workspaces are used as given; others are reloaded from their
                    // client path, so the bar shows the current selector.
                    WorkspaceInfo wkInfoUpdated = wkInfo.IsTemporary
                        ? wkInfo : Plastic.API.GetWorkspaceFromPath(wkInfo.ClientPath);

                    wkStatusData = WorkspaceStatusString.GetSelectorData(wkInfoUpdated);
                },
                delegate ()
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // workingObjectInfoPanel is used without a null check, so callers must supply
                    // it; workspaceInfoPanel is optional.
                    workingObjectInfoPanel.UpdateInfo(wkStatusData.ObjectName,
                        wkStatusData.ObjectSpec,
                        wkStatusData.RepositoryName,
                        wkStatusData.Server);

                    if (workspaceInfoPanel != null)
                        workspaceInfoPanel.UpdateInfo(wkStatusData.WorkspaceName, wkStatusData.WorkspacePath);

                    // The comment lookup starts only after the object info was shown, and it uses
                    // the same data.
                    UpdateComment(workingObjectInfoPanel, wkStatusData);
                });
        }

        static void UpdateComment(
            IWorkingObjectInfoPanel workingObjectInfoPanel,
            WorkspaceStatusString.Data wkStatusData)
        {
            RepObjectInfo repObjectInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                delegate ()
                {
                    repObjectInfo = GetRepObjectInfo(wkStatusData);
                },
                delegate ()
                {
                    // A failed lookup and an object kind with no comment source both show the
                    // localized failure text with the failed flag set.
                    if (waiter.Exception != null || repObjectInfo == null)
                    {
                        workingObjectInfoPanel.UpdateComment(
                            PlasticLocalization.GetString(PlasticLocalization.Name.CannotGetComment), true);
                        return;
                    }

                    workingObjectInfoPanel.UpdateComment(repObjectInfo.Comment, false);
                });
        }

        static RepObjectInfo GetRepObjectInfo(WorkspaceStatusString.Data wkStatusData)
        {
            RepositorySpec repSpec = RepositorySpec.BuildFromNameAndResolvedServer(
                wkStatusData.RepositoryName, wkStatusData.Server);

            if (wkStatusData.IsChangeset)
            {
                // ObjectSpec holds the changeset number as text. Non-numeric text such as unknown
                // makes Convert throw, which ends as the failure text.
                return Plastic.API.GetChangesetInfoFromId(repSpec,
                    System.Convert.ToInt64(wkStatusData.ObjectSpec));
            }

            if (wkStatusData.IsShelve)
            {
                // Shelves are looked up by the negated number, so spec 5 fetches changeset id -5.
                return Plastic.API.GetChangesetInfoFromId(repSpec,
                    -System.Convert.ToInt64(wkStatusData.ObjectSpec));
            }

            if (wkStatusData.IsLabel)
            {
                return Plastic.API.GetMarkerInfoByName(repSpec, wkStatusData.ObjectSpec);
            }

            if (wkStatusData.IsBranch)
            {
                return Plastic.API.GetBranchInfo(repSpec, wkStatusData.ObjectSpec);
            }

            // When no selector kind flag is set the result is null, which UpdateComment treats as
            // a failure.
            return null;
        }

        static void UpdateUsers(
            WorkspaceInfo wkInfo,
            IUsersInfoPanel usersInfoPanel,
            ClientConfigData clientConfig)
        {
            if (usersInfoPanel == null)
                return;

            // At most one user is added; when GetUsers returns null, the panel still receives the
            // empty list.
            List<UserInfo> users = new List<UserInfo>(1);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate ()
                {
                    UserInfo user = GetUsers.ForWorkspaceInfo(
                        wkInfo, clientConfig);

                    if (user != null)
                        users.Add(user);
                },
                delegate ()
                {
                    // On error the panel is left untouched and nothing is shown to the user.
                    if (waiter.Exception != null)
                        return;

                    usersInfoPanel.SetUsers(users);
                });
        }
    }
}

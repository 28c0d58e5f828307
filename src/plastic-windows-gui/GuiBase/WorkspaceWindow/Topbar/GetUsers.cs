/*
 * Builds the user entry shown for a workspace in the top bar. It finds the workspace's repository
 * and picks the server profile for that repository's server. From that profile it resolves the
 * user name and asks the server whether that user is an admin.
 */
using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    internal static class GetUsers
    {
        internal static UpdateWorkspaceInfoBar.UserInfo ForWorkspaceInfo(
            WorkspaceInfo wkInfo,
            ClientConfigData clientConfig)
        {
            UserNameResolver userNameResolver = new UserNameResolver();

            RepositorySpec repositorySpec = Plastic.API.GetRepositorySpec(wkInfo);

            // A workspace with no repository spec yields no user, and the caller then passes an
            // empty list to its panel.
            if (repositorySpec == null)
                return null;

            ServerProfile serverProfile = GetServerProfileOrDefault(
                repositorySpec.Server, clientConfig);

            SEID repSeid = Plastic.API.GetSeidFromProfile(serverProfile);

            string userName = userNameResolver.GetUserName(
                serverProfile.WorkingMode, serverProfile.SecurityConfig, serverProfile.Server);

            bool bIsAdmin = Plastic.API.IsAdmin(repSeid, serverProfile.Server);

            return new UpdateWorkspaceInfoBar.UserInfo(userName, serverProfile, bIsAdmin);
        }

        static ServerProfile GetServerProfileOrDefault(
            string server, ClientConfigData clientConfig)
        {
            // A profile configured for the server wins; otherwise one is built from the client
            // configuration.
            ServerProfile profile = ProfilesConfig.GetProfileForServer(server);

            if (profile != null)
                return profile;

            return PlasticGui.WorkspaceWindow.Home.BuildWellKnownServerProfile.
                ForClientConfigData(clientConfig);
        }
    }
}

/*
 * Checks and claims server administrator rights for the current user or for a given SEID. The
 * checks ask the server's security handler whether the SEID is an administrator. The claim
 * succeeds only while the server's owner is still the everybody SEID, and it then sets the given
 * SEID as the owner.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui
{
    public static class AdministratorActions
    {
        public static bool IsCurrentUserAdmin()
        {
            return UserInfo.Get().IsCurrentUserAdministrator();
        }

        /// <summary>
        /// Unlike the parameterless overload, which reads local user info, this asks the named
        /// server.
        /// </summary>
        public static bool IsCurrentUserAdmin(string server)
        {
            return CmConnection.Get().GetSecurityHandler(
                server).IsAdministrator(UserInfo.Get().GetCurrentSEID());
        }

        public static bool IsUserAdministrator(SEID seid, string server)
        {
            return CmConnection.Get().GetSecurityHandler(
                server).IsAdministrator(seid);
        }

        /// <summary>
        /// Targets the workspace server from the client configuration.
        /// </summary>
        public static bool TryToMakeUserAdmin()
        {
            return TryToMakeUserAdmin(
                UserInfo.Get().GetCurrentSEID(),
                ClientConfig.Get().GetWorkspaceServer());
        }

        public static bool TryToMakeUserAdmin(string server)
        {
            return TryToMakeUserAdmin(
                UserInfo.Get().GetCurrentSEID(),
                server);
        }

        public static bool TryToMakeUserAdmin(SEID seid, string server)
        {
            Codice.CM.Interfaces.ISecurityHandler securityHandler =
                CmConnection.Get().GetSecurityHandler(server);

            RepositoryServerInfo serverInfo = new RepositoryServerInfo(server);

            SEID seids = securityHandler.GetOwner(serverInfo);

            // Once any specific owner is set, ownership cannot be claimed this way, so the method
            // returns false without making changes.
            if (!seids.Equals(SEIDConsts.EVERYBODY_SEID))
            {
                return false;
            }

            SetOwnerCmdImpl cmd = new SetOwnerCmdImpl(null);

            cmd.SetOwner(
                server,
                serverInfo,
                seid);
            // Returns true once SetOwner returns; the new owner is not read back.
            return true;
        }
    }
}

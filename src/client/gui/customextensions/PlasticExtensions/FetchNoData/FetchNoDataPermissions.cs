/*
 * Decides whether the given security identity may fetch without data on a server. It succeeds if
 * the identity is already an administrator, or if promoting it to administrator succeeds.
 */
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public static class FetchNoDataPermissions
    {
        public static bool EnsureFetchNoDataPermissions(SEID seid, string server)
        {
            if (AdministratorActions.IsUserAdministrator(seid, server))
                return true;

            if (AdministratorActions.TryToMakeUserAdmin(seid, server))
                return true;

            return false;
        }
    }
}

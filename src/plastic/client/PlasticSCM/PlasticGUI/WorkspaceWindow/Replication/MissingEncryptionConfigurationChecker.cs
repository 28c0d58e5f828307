using System;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Replication
{
    // A replication to a server that encrypts its data fails until the administrator of the source
    // server gives it the encryption key of the destination.
    internal static class MissingEncryptionConfigurationChecker
    {
        internal static bool IsServerEncryptionNeededException(Exception exception)
        {
            CmException cmException = exception as CmException;
            return cmException != null && cmException.KeyMessage == ENCRYPTION_NOT_CONFIGURED;
        }

        internal static bool IsAdminUser(string server)
        {
            return AdministratorActions.IsCurrentUserAdmin(server);
        }

        const string ENCRYPTION_NOT_CONFIGURED = "SERVER_ENCRYPTION_NOT_CONFIGURED";
    }
}

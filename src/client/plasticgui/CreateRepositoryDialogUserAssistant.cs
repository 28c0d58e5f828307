/*
 * Chooses the server for the create-repository dialog: the proposed server if it is non-empty,
 * otherwise the last used one, otherwise the configured one. The configured value is returned even
 * when it is null or empty.
 */
namespace PlasticGui
{
    public static class CreateRepositoryDialogUserAssistant
    {
        public static string GetProposedServer(
            string proposedServer,
            string lastUsedServer,
            string configuredServer)
        {
            return !string.IsNullOrEmpty(proposedServer) ?
                       proposedServer :
                       !string.IsNullOrEmpty(lastUsedServer) ?
                       lastUsedServer :
                       configuredServer;
        }
    }
}

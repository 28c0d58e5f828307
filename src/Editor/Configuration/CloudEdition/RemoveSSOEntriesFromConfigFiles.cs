/*
 * Removes the single sign-on login from the client configuration and deletes the stored access
 * token for the configured workspace server.
 */
using Codice.Client.Common;
using Codice.CM.Common;

using PlasticGui.Configuration.TeamEdition;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class RemoveSSOEntriesFromConfigFiles
    {
        public static void RemoveEntriesFromFiles()
        {
            // The email is read from the client configuration before the SSO entry for it is
            // removed.
            RemoveSSOEntryConfigFile();
            RemoveSSOEntryTokensConf();
        }

        static void RemoveSSOEntryConfigFile()
        {
            CloudEditionCreds.Data creds = CloudEditionCreds.GetFromClientConf();

            ConfigurationActions.RemoveFromClientConfig(
                "local", 
                SEIDWorkingMode.SSOWorkingMode, 
                creds.Email,
                string.Empty);
        }

        static void RemoveSSOEntryTokensConf()
        {
            ClientConfigData configData = ClientConfig.Get().GetClientConfigData();

            CmConnection.Get().DeleteAccessToken(
                configData.WorkspaceServer,
                null);
        }
    }
}

/*
 * Reads the client configuration data and, if reading it throws for any reason, returns new data
 * with only PendingChangesOnSwitchAction set to Ask.
 */
using Codice.Client.Common;

namespace PlasticGui.Configuration
{
    class GetClientConfigData
    {
        public static ClientConfigData FromConfigWithGuiDefaultsIfNotExists()
        {
            try
            {
                ClientConfig clientConfig = ClientConfig.Get();
                return clientConfig.GetClientConfigData();
            }
            catch
            {
                // The bare catch means a missing or unreadable configuration never reaches the
                // caller as an exception.
                ClientConfigData result = new ClientConfigData();
                result.PendingChangesOnSwitchAction = UserAction.Ask.ToString();
                return result;
            }
        }
    }
}

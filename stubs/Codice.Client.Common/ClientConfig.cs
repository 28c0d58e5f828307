// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf.
namespace Codice.Client.Common
{
    public class ClientConfig
    {
        public static ClientConfig Get()
        {
            return mInstance;
        }

        public ClientConfigData GetClientConfigData()
        {
            return new ClientConfigData();
        }

        static readonly ClientConfig mInstance = new ClientConfig();
    }
}

// Stand-in for GlobalConfig of the client core (Codice.Client.BaseCommands.Config), the server-wide configuration; the in-process server keeps none, so there is nothing to download.
namespace Codice.Client.BaseCommands.Config
{
    public class GlobalConfig : IGlobalConfig
    {
        public static readonly GlobalConfig Instance = new GlobalConfig();

        public void DownloadGlobalConfigIfNeeded(Codice.CM.Common.RepositorySpec repSpec)
        {
        }

    }
}

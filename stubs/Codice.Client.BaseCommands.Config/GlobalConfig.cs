// Stand-in for GlobalConfig of the client core (Codice.Client.BaseCommands.Config): the server-wide configuration; the in-process server keeps none to download, repository-wide files are looked for under globalconfig/ of the configuration folder.
using System.IO;

using Codice.CM.Common;
using Codice.Utils;

namespace Codice.Client.BaseCommands.Config
{
    public class GlobalConfig : IGlobalConfig
    {
        public static readonly GlobalConfig Instance = new GlobalConfig();

        public string GetGlobalConfigFileNameForRepository(
            RepositorySpec repSpec, string subFolder, string fileName, bool refresh)
        {
            return Path.Combine(
                UserConfigFolder.GetFolder(), "globalconfig", repSpec.Server.Replace(':', '_'),
                repSpec.Name, subFolder, fileName);
        }

        public string GetGlobalConfigFileNameForWorkspace(
            WorkspaceInfo wkInfo, string subFolder, string fileName, bool refresh)
        {
            return GetGlobalConfigFileNameForRepository(
                Plastic.API.GetRepositorySpec(wkInfo), subFolder, fileName, refresh);
        }

        public void DownloadGlobalConfigIfNeeded(RepositorySpec repSpec)
        {
        }
    }
}

// Stand-in for GlobalConfig of the client core (Codice.Client.BaseCommands.Config), which is not part of this project.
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

    }
}

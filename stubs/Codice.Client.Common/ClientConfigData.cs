// Stand-in for ClientConfigData of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.Utils;

namespace Codice.Client.Common
{
    public class ClientConfigData
    {
        public string FindOutputDateFormat = "yyyy-MM-dd HH:mm:ss";

        public DiffToolData[] DiffTools;

        public MergeToolData[] MergeTools;

        public static void SaveDefaultWorkspace(string wkPath)
        {
            ConfigurationManager.SetEntry(CLIENT_CONFIG_FILE, DEFAULT_WORKSPACE_KEY, wkPath);
            ConfigurationManager.Save(CLIENT_CONFIG_FILE);
        }

        public void SetKeepFilesAsReadOnly(bool value)
        {
            throw new NotSupportedException("SetKeepFilesAsReadOnly is not stood in");
        }

        public const string CLIENT_CONFIG_FILE = "client.conf";
        public const string DEFAULT_WORKSPACE_KEY = "DefaultWorkspace";
    }
}

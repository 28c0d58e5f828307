// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf.
// The diff and merge tools are its DiffTools= and MergeTools= lines (JSON arrays).
using System;
using System.IO;

using Codice.Utils;

using Codice.Utils;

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
            ClientConfigData result = new ClientConfigData();
            ToolsEntries.Read(result);
            return result;
        }

        static readonly ClientConfig mInstance = new ClientConfig();

        public string GetDefaultServer()
        {
            string server = ConfigurationManager.GetEntry(ClientConfigData.CLIENT_CONFIG_FILE, WORKSPACE_SERVER_KEY);
            return string.IsNullOrEmpty(server) ? DEFAULT_SERVER : server;
        }

        public UserAction GetPendingChangesOnSwitchAction()
        {
            throw new NotSupportedException("GetPendingChangesOnSwitchAction is not stood in");
        }

        public bool DumpStackTrace()
        {
            throw new NotSupportedException("DumpStackTrace is not stood in");
        }

        public bool SetFilesAsReadOnly()
        {
            throw new NotSupportedException("SetFilesAsReadOnly is not stood in");
        }

        public void Save(ClientConfigData config)
        {
            ToolsEntries.Write(config);
        }

        public static bool IsConfigured()
        {
            return File.Exists(UserConfigFolder.GetConfigFile("client.conf"));
        }

        // FIPS mode is the FIPSCompliant=true line of client.conf.
        public static bool IsFIPSCompliant()
        {
            string file = UserConfigFolder.GetConfigFile("client.conf");
            return File.Exists(file) &&
                Array.IndexOf(File.ReadAllLines(file), "FIPSCompliant=true") >= 0;
        }

        const string WORKSPACE_SERVER_KEY = "WorkspaceServer";
        const string DEFAULT_SERVER = "localhost:8087";

        public ServerProfile GetDefaultProfile()
        {
            ServerProfile result = new ServerProfile();
            result.Server = GetDefaultServer();
            return result;
        }

        public string GetCurrentWorkspace()
        {
            return ConfigurationManager.GetEntry(
                ClientConfigData.CLIENT_CONFIG_FILE, ClientConfigData.DEFAULT_WORKSPACE_KEY);
        }
    }
}

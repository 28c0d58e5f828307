// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf
// (WorkspaceServer=, default localhost:8087; WorkingMode=, SecurityConfig=, CacheServer=, Language=,
// CurrentWorkspace=, SetFilesAsReadOnly=, DumpStackTrace=). The diff and merge tools are its DiffTools= and MergeTools= lines (JSON arrays).
using System;
using System.IO;

using Codice.CM.Common;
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
            result.WorkspaceServer = ConfigurationManager.GetEntry(CLIENT_CONF, "WorkspaceServer");
            result.WorkingMode = ConfigurationManager.GetEntry(CLIENT_CONF, "WorkingMode");
            result.SecurityConfig = ConfigurationManager.GetEntry(CLIENT_CONF, "SecurityConfig");
            result.CacheServer = ConfigurationManager.GetEntry(CLIENT_CONF, "CacheServer");
            result.Language = ConfigurationManager.GetEntry(CLIENT_CONF, "Language");
            result.CurrentWorkspace = ConfigurationManager.GetEntry(CLIENT_CONF, "CurrentWorkspace");
            result.PendingChangesOnSwitchAction = ConfigurationManager.GetEntry(CLIENT_CONF, "PendingChangesOnSwitchAction");
            result.SetFilesAsReadOnly = ConfigurationManager.GetEntry(CLIENT_CONF, "SetFilesAsReadOnly");
            ToolsEntries.Read(result);
            return result;
        }

        static readonly ClientConfig mInstance = new ClientConfig();

        public string GetWorkspaceServer()
        {
            return GetClientConfigData().WorkspaceServer;
        }

        public string GetDefaultServer()
        {
            string server = GetClientConfigData().WorkspaceServer;
            return string.IsNullOrEmpty(server) ? DEFAULT_SERVER : server;
        }

        public int GetDownloadPoolSize()
        {
            int result;
            return int.TryParse(ConfigurationManager.GetEntry(CLIENT_CONF, "DownloadPoolSize"), out result) ?
                result : Environment.ProcessorCount;
        }

        public UserAction GetPendingChangesOnSwitchAction()
        {
            UserAction result;
            return Enum.TryParse(GetClientConfigData().PendingChangesOnSwitchAction, out result) ?
                result : UserAction.Ask;
        }

        public bool DumpStackTrace()
        {
            return "true".Equals(ConfigurationManager.GetEntry(CLIENT_CONF, "DumpStackTrace"), StringComparison.OrdinalIgnoreCase);
        }

        public bool SetFilesAsReadOnly()
        {
            return "true".Equals(GetClientConfigData().SetFilesAsReadOnly, StringComparison.OrdinalIgnoreCase);
        }

        public void Save(ClientConfigData config)
        {
            ConfigurationManager.SetEntry(CLIENT_CONF, "WorkspaceServer", config.WorkspaceServer);
            ConfigurationManager.SetEntry(CLIENT_CONF, "WorkingMode", config.WorkingMode);
            ConfigurationManager.SetEntry(CLIENT_CONF, "SecurityConfig", config.SecurityConfig);
            ConfigurationManager.SetEntry(CLIENT_CONF, "CacheServer", config.CacheServer);
            ConfigurationManager.SetEntry(CLIENT_CONF, "Language", config.Language);
            ConfigurationManager.SetEntry(CLIENT_CONF, "CurrentWorkspace", config.CurrentWorkspace);
            ConfigurationManager.SetEntry(CLIENT_CONF, "PendingChangesOnSwitchAction", config.PendingChangesOnSwitchAction);
            ConfigurationManager.SetEntry(CLIENT_CONF, "SetFilesAsReadOnly", config.SetFilesAsReadOnly);
            ConfigurationManager.Save(CLIENT_CONF);

            ToolsEntries.Write(config);
            ConfigurationManager.ReloadFile(CLIENT_CONF);
        }

        // A merge is let start with pending changes in the workspace with the MergeWithPendingChanges=true line of client.conf.
        public bool MergeWithPendingChanges()
        {
            return "true".Equals(Codice.Utils.ConfigurationManager.GetEntry(
                CLIENT_CONF, "MergeWithPendingChanges"), StringComparison.OrdinalIgnoreCase);
        }

        public bool CheckFileContentForChanged()
        {
            return "true".Equals(Codice.Utils.ConfigurationManager.GetEntry(
                "client.conf", "CheckFileContentForChanged"), StringComparison.OrdinalIgnoreCase);
        }

        // Cloud server profiles are on with the CloudProfilesEnabled=true line of client.conf.
        public bool IsCloudProfilesEnabled()
        {
            string file = UserConfigFolder.GetConfigFile("client.conf");
            return File.Exists(file) &&
                Array.IndexOf(File.ReadAllLines(file), "CloudProfilesEnabled=true") >= 0;
        }

        public static bool IsConfigured()
        {
            return File.Exists(UserConfigFolder.GetConfigFile(CLIENT_CONF));
        }

        // FIPS mode is the FIPSCompliant=true line of client.conf.
        public static bool IsFIPSCompliant()
        {
            string file = UserConfigFolder.GetConfigFile("client.conf");
            return File.Exists(file) &&
                Array.IndexOf(File.ReadAllLines(file), "FIPSCompliant=true") >= 0;
        }

        public ServerProfile GetDefaultProfile()
        {
            ClientConfigData data = GetClientConfigData();

            if (string.IsNullOrEmpty(data.WorkspaceServer))
                return null;

            ServerProfile result = new ServerProfile();
            result.Server = data.WorkspaceServer;
            result.WorkingMode = SEIDWorkingModeConverter.GetEnumWorkingMode(data.WorkingMode);
            result.SecurityConfig = data.SecurityConfig;
            return result;
        }

        public string GetCurrentWorkspace()
        {
            return GetClientConfigData().CurrentWorkspace;
        }

        const string CLIENT_CONF = "client.conf";
        const string DEFAULT_SERVER = "localhost:8087";

        public static bool HasAuthInfoConfigured()
        {
            return !string.IsNullOrEmpty(Get().GetClientConfigData().WorkingMode);
        }

        public SEIDWorkingMode GetSEIDWorkingMode()
        {
            return SEIDWorkingModeConverter.GetEnumWorkingMode(GetClientConfigData().WorkingMode);
        }

        public string GetSecurityConfig()
        {
            return GetClientConfigData().SecurityConfig;
        }
    }
}

// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf.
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
            return result;
        }

        static readonly ClientConfig mInstance = new ClientConfig();

        public string GetDefaultServer()
        {
            return GetClientConfigData().WorkspaceServer;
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
            File.WriteAllLines(UserConfigFolder.GetConfigFile(CLIENT_CONF), new string[]
            {
                "WorkspaceServer=" + config.WorkspaceServer,
                "WorkingMode=" + config.WorkingMode,
                "SecurityConfig=" + config.SecurityConfig,
                "CacheServer=" + config.CacheServer,
                "Language=" + config.Language,
                "CurrentWorkspace=" + config.CurrentWorkspace,
            });
        }

        public static bool IsFIPSCompliant()
        {
            throw new NotSupportedException("IsFIPSCompliant is not stood in");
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

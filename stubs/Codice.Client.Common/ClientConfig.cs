// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf.
// The diff and merge tools are its DiffTools= and MergeTools= lines (JSON arrays).
using System;
using System.IO;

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
            throw new NotSupportedException("GetDefaultServer is not stood in");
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

        public static bool IsFIPSCompliant()
        {
            throw new NotSupportedException("IsFIPSCompliant is not stood in");
        }
    }
}

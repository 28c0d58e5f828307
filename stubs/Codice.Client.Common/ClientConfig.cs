// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings of client.conf.
using System;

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
            throw new NotSupportedException("Save is not stood in");
        }

        public bool CheckFileContentForChanged()
        {
            return "true".Equals(Codice.Utils.ConfigurationManager.GetEntry(
                "client.conf", "CheckFileContentForChanged"), StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsFIPSCompliant()
        {
            throw new NotSupportedException("IsFIPSCompliant is not stood in");
        }
    }
}

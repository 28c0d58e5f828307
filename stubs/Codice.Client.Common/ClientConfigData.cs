// Stand-in for ClientConfigData of the client core (Codice.Client.Common): the settings of client.conf.
using System;

namespace Codice.Client.Common
{
    public class ClientConfigData
    {
        public string FindOutputDateFormat = "yyyy-MM-dd HH:mm:ss";

        public DiffToolData[] DiffTools;

        public MergeToolData[] MergeTools;

        public static void SaveDefaultWorkspace(string wkPath)
        {
            ClientConfigData data = ClientConfig.Get().GetClientConfigData();
            data.CurrentWorkspace = wkPath;
            ClientConfig.Get().Save(data);
        }

        public bool CheckFileContentForChanged;

        // The stand-in server has no server-side merge: a merge-to with conflicts is refused.
        public bool IsServerSideMergeEnabled()
        {
            return false;
        }

        public void SetCheckFileContentForChanged(bool value)
        {
            CheckFileContentForChanged = value;
        }

        public void SetKeepFilesAsReadOnly(bool value)
        {
            SetFilesAsReadOnly = value ? "true" : "false";
        }

        public string WorkspaceServer;
        public string WorkingMode;
        public string SecurityConfig;
        public string CacheServer;
        public string Language;
        public string CurrentWorkspace;
        public string PendingChangesOnSwitchAction;
        public string SetFilesAsReadOnly;

        public void SetPendingChangesOnSwitchAction(UserAction action)
        {
            PendingChangesOnSwitchAction = action.ToString();
        }
    }
}

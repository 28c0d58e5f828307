// Stand-in for ConfigurationTreeNodeChangedStatus of the client core (Codice.Client.GameUI.Status): a loaded file is
// changed when its content on disk differs from the content of its loaded revision.
using System.IO;
using System.Linq;

using Codice.Client.Common.GameUI;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Status
{
    public static class ConfigurationTreeNodeChangedStatus
    {
        public static bool IsChanged(ConfigurationTreeNode node, string path, bool bIsDynamic)
        {
            if (node.RevInfo == null || node.IsDirectory || !File.Exists(path))
                return false;

            byte[] loaded = WorkspaceContent.GetRepository(WorkspaceStore.FindFromPath(path)).GetContent(node.RevInfo.Id);
            return loaded != null && !File.ReadAllBytes(path).SequenceEqual(loaded);
        }
    }
}

// Stand-in for ConfigurationTreeNodeChangedStatus of the client core (Codice.Client.GameUI.Status): a loaded file is
// changed when it was written on disk after the time of its loaded revision, or its size is not the revision's.
using System.IO;

using Codice.Client.Common.GameUI;

namespace Codice.Client.GameUI.Status
{
    public static class ConfigurationTreeNodeChangedStatus
    {
        public static bool IsChanged(ConfigurationTreeNode node, string path, bool bIsDynamic)
        {
            if (node.RevInfo == null || node.IsDirectory || !File.Exists(path))
                return false;

            return File.GetLastWriteTimeUtc(path) > node.RevInfo.LocalTimeStamp.ToUniversalTime() ||
                new FileInfo(path).Length != node.RevInfo.Size;
        }
    }
}

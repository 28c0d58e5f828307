// Stand-in for PrivateConfigurationTreeNode of the client core (Codice.Client.Common.GameUI): an item on disk that is
// not under version control, with the folder that holds it.
using Codice.CM.Common.Mount;

namespace Codice.Client.Common.GameUI
{
    public class PrivateConfigurationTreeNode : ConfigurationTreeNode
    {
        public PrivateConfigurationTreeNode(MountPoint mount, FsNode fsNode, string parentPath)
        {
            Mount = mount;
            Name = fsNode.Name;
            IsDirectory = fsNode.IsDir;
            ParentPath = parentPath;
            mFileSize = fsNode.Size;
            Timestamp = fsNode.LastModifiedUtc;
        }

        public override long GetSize()
        {
            return IsDirectory ? base.GetSize() : mFileSize;
        }

        public readonly string ParentPath;

        readonly long mFileSize;
    }
}

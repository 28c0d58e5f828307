// Stand-in for ConfigurationTreeNode of the client core (Codice.Client.Common.GameUI): an item of a Gluon workspace tree,
// controlled (with its loaded revision) or private, and the size calculated for it.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace Codice.Client.Common.GameUI
{
    public class ConfigurationTreeNode
    {
        public bool IsAdded;
        public RepositorySpec RepSpec;

        public MountPoint Mount;

        public string Name;

        public bool IsDirectory;

        public bool IsLoaded;

        public bool IsChecked;

        public ConfigurationTreeNodeStatus Status;

        public RevisionInfo RevInfo;

        public int ItemFsProtection;

        public Codice.CM.Common.Tree.Xlink Xlink;

        public bool IsUnresolvedXlink
        {
            get { return Codice.Client.Commands.Xlinks.ClientXlink.IsUnresolvedClientXlink(Xlink); }
        }

        public System.DateTime Timestamp;

        public List<ConfigurationTreeNode> Children;

        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        public void AddChild(ConfigurationTreeNode child)
        {
            if (Children == null)
                Children = new List<ConfigurationTreeNode>();

            Children.Add(child);
        }

        public void SetCalculatedSize(long size)
        {
            mCalculatedSize = size;
        }

        public virtual long GetSize()
        {
            return mCalculatedSize;
        }

        long mCalculatedSize;
    }
}

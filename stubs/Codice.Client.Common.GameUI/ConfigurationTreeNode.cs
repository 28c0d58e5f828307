// Stand-in for ConfigurationTreeNode of the client core (Codice.Client.Common.GameUI), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace Codice.Client.Common.GameUI
{
    public class ConfigurationTreeNode
    {
        public bool IsAdded;
        public bool IsDirectory;
        public RepositorySpec RepSpec;
        public RevisionInfo RevInfo;

        public MountPoint Mount;

    }
}

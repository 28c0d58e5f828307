// Stand-in for DiffViewEntry of the client core (Codice.CM.Common), which is not part of this project.
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.CM.Common
{
    public class DiffViewEntry
    {
        public Difference Difference;
        public MountPointWithPath MountPointWithPath;
    }
}

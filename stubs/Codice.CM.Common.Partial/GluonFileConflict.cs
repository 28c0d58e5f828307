// Stand-in for GluonFileConflict of the client core (Codice.CM.Common.Partial), which is not part of this project.
using Codice.CM.Common.Partial;

namespace Codice.CM.Common.Partial
{
    public class GluonFileConflict
    {
        public string CmPath;
        public long ItemId;
        public Codice.CM.Common.Mount.MountPointWithPath Mount;
        public RevisionInfo Base;
        public RevisionInfo Source;
    }
}

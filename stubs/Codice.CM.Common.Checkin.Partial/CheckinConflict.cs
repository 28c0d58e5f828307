// Stand-in for CheckinConflict of the client core (Codice.CM.Common.Checkin.Partial): an item of a Gluon check-in
// that the branch head changed since the workspace loaded it.
using Codice.CM.Common.Mount;

namespace Codice.CM.Common.Checkin.Partial
{
    public class CheckinConflict
    {
        public long ItemId;
        public MountPointWithPath Mount;
        public string CmPath;
    }
}

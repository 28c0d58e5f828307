// Stand-in for RemovedRealizationInfo of the client core (Codice.CM.Common): an item removed by a changeset, with the
// revision of its parent directory in that changeset.
namespace Codice.CM.Common
{
    public class RemovedRealizationInfo : RepObjectInfo
    {
        public RevisionInfo DirRev;

        public long ItemId;

        public string CmPath;
    }
}

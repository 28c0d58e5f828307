// Stand-in for RemovedRealizationInfo of the client core (Codice.CM.Common): a removal of an item, for its history.
namespace Codice.CM.Common
{
    public class RemovedRealizationInfo : RepObjectInfo
    {
        public RevisionInfo DirRev;

        public long ItemId;

        public object[] CmPath;
    }
}

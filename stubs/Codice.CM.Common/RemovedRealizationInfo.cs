// Stand-in for RemovedRealizationInfo of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class RemovedRealizationInfo : RepObjectInfo
    {
        public RevisionInfo DirRev;

        public long ItemId;

        public string CmPath;
    }
}

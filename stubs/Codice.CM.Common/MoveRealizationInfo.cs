// Stand-in for MoveRealizationInfo of the client core (Codice.CM.Common): a move of an item, for its history.
namespace Codice.CM.Common
{
    public class MoveRealizationInfo : RepObjectInfo
    {
        public RevisionInfo SrcDirRev;
        public RevisionInfo DstDirRev;
        public long ItemId;
        public string SrcCmPath;
        public string DstCmPath;
    }
}

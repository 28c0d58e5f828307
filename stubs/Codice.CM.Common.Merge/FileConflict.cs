// Stand-in for FileConflict of the client core (Codice.CM.Common.Merge): a file changed by both contributors of a merge.
namespace Codice.CM.Common.Merge
{
    public class FileConflict : MergeConflict
    {
        public FileConflict(DiffChanged src, DiffChanged dst, RevisionInfo baseRevision)
        {
            Src = src;
            Dst = dst;
            Base = baseRevision;
            SrcDiff = src;
            DstDiff = dst;
        }

        public readonly DiffChanged Src;
        public readonly DiffChanged Dst;
        public readonly RevisionInfo Base;
    }
}

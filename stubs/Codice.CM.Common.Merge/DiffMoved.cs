// Stand-in for DiffMoved of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class DiffMoved : DiffChanged
    {
        public string SrcPath;
        public string DstPath;

        public RevisionInfo SrcRevInfo;

        public RevisionInfo DstRevInfo;
    }
}

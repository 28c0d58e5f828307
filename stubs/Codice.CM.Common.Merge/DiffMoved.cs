// Stand-in for DiffMoved of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class DiffMoved : Difference
    {
        public string SrcPath;
        public string DstPath;
    }
}

// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): a merge
// already calculated: its three files and their conflicts.
namespace Codice.CM.Client.Differences.Merge
{
    public class MergeInfo
    {
        public TextFile SrcFile;
        public TextFile BaseFile;
        public TextFile DstFile;
        public ConflictCollection Conflicts;
    }
}

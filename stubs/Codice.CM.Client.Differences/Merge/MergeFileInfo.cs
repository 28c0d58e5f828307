// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): one contributor of a merge: its file, the name shown for it and its encoding.
using System.Text;

namespace Codice.CM.Client.Differences.Merge
{
    public class MergeFileInfo
    {
        public string FileName;
        public string SymbolicName;
        public Encoding Encoding;
    }
}

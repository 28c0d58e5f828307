// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a text conflict and
// the blocks each contributor changed.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences
{
    public class FileConflict
    {
        public FileConflictTypes Type;
        public List<DifferencesBlock> SrcDifferencesBlocks;
        public List<DifferencesBlock> DstDifferencesBlocks;
    }
}

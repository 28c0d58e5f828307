// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a block of changed
// lines, with its first and last line on the base and on the compared content (inclusive; the
// last line is one before the first one for an empty side), and its lines.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences
{
    public class DifferencesBlock
    {
        public int InitialBasePosition;
        public int EndBasePosition;
        public int InitialComparePosition;
        public int EndComparePosition;
        public List<ItemDiff> Differences = new List<ItemDiff>();
    }
}

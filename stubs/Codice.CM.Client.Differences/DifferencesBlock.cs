// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a block of changed
// lines, with its first and last line (from 1, both included) on the base and on the compared
// content, and its lines. An empty side has as first line the line it comes after, and as last
// line the one before that.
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

        // The number of base lines before the block.
        public int GetBaseLinesBefore()
        {
            return EndBasePosition >= InitialBasePosition ? InitialBasePosition - 1 : InitialBasePosition;
        }
    }
}

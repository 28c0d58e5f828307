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

        // The number of base lines before the conflict.
        public int GetConflictPreviousPosition()
        {
            int result = int.MaxValue;
            foreach (DifferencesBlock block in AllBlocks())
                result = System.Math.Min(result, block.GetBaseLinesBefore());
            return result == int.MaxValue ? 0 : result;
        }

        public List<LineOriginTypes> LinesOrigins = new List<LineOriginTypes>();

        // The first and last line differences of each contributor.
        public ItemDiff GetFirstSourceDifference()
        {
            DifferencesBlock block = First(SrcDifferencesBlocks);
            return block == null || block.Differences.Count == 0 ? null : block.Differences[0];
        }

        public ItemDiff GetLastSourceDifference()
        {
            DifferencesBlock block = Last(SrcDifferencesBlocks);
            return block == null || block.Differences.Count == 0 ? null : block.Differences[block.Differences.Count - 1];
        }

        public ItemDiff GetFirstDestinationDifference()
        {
            DifferencesBlock block = First(DstDifferencesBlocks);
            return block == null || block.Differences.Count == 0 ? null : block.Differences[0];
        }

        public ItemDiff GetLastDestinationDifference()
        {
            DifferencesBlock block = Last(DstDifferencesBlocks);
            return block == null || block.Differences.Count == 0 ? null : block.Differences[block.Differences.Count - 1];
        }

        IEnumerable<DifferencesBlock> AllBlocks()
        {
            if (SrcDifferencesBlocks != null)
                foreach (DifferencesBlock block in SrcDifferencesBlocks)
                    yield return block;
            if (DstDifferencesBlocks != null)
                foreach (DifferencesBlock block in DstDifferencesBlocks)
                    yield return block;
        }

        static DifferencesBlock First(List<DifferencesBlock> blocks)
        {
            return blocks == null || blocks.Count == 0 ? null : blocks[0];
        }

        static DifferencesBlock Last(List<DifferencesBlock> blocks)
        {
            return blocks == null || blocks.Count == 0 ? null : blocks[blocks.Count - 1];
        }
    }
}

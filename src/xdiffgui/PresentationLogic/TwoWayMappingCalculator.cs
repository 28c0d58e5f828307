/*
 * Builds left and right virtual-line mappings for a two-way diff so matching lines sit side by
 * side. Unchanged stretches go to both sides, each difference block takes the height of its taller
 * side with virtual lines padding the shorter one, and a common tail of unchanged lines ends the
 * mapping.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui.Semantic
{
    public static class TwoWayMappingCalculator
    {
        // The virtual lines of a piece of text starting at leftStartLine on both sides, from its
        // blocks of differences (positions from 0 inside the piece).
        public static VirtualLinesMapping CalculateMapping(
            List<DifferencesBlock> differencesBlocks, int leftStartLine, int numLeftLines, int numRightLines)
        {
            VirtualLinesMapping result = new VirtualLinesMapping();
            // Both sides start one before leftStartLine, so left - leftStartLine + 1 is 0 before
            // the first block.
            int left = leftStartLine - 1;
            int right = leftStartLine - 1;

            foreach (DifferencesBlock block in differencesBlocks)
            {
                // Unchanged lines before the block, minus those already placed; e.g.
                // GetBaseLinesBefore 3 on the first block gives 3, added to both sides.
                int unchanged = block.GetBaseLinesBefore() - (left - leftStartLine + 1);
                left = MappingUtils.AddLinesToMapping(result.Left, left, unchanged);
                right = MappingUtils.AddLinesToMapping(result.Right, right, unchanged);

                // Base 3..4 gives leftCount 2 and compare 3..5 gives rightCount 3, so shown is 3.
                int leftCount = block.EndBasePosition - block.InitialBasePosition + 1;
                int rightCount = block.EndComparePosition - block.InitialComparePosition + 1;
                int shown = Math.Max(leftCount, rightCount);

                left = MappingUtils.AddLinesToMapping(result.Left, left, leftCount);
                // In that example the left side gets 3 - 2 = 1 virtual line and the right side
                // none.
                MappingUtils.AddVirtualLinesToMapping(result.Left, shown - leftCount);
                right = MappingUtils.AddLinesToMapping(result.Right, right, rightCount);
                MappingUtils.AddVirtualLinesToMapping(result.Right, shown - rightCount);
            }

            // The tail takes the smaller count of lines left on either side, so both sides receive
            // the same number of unchanged lines.
            int rest = Math.Min(
                numLeftLines - (left - leftStartLine + 1),
                numRightLines - (right - leftStartLine + 1));
            MappingUtils.AddLinesToMapping(result.Left, left, rest);
            MappingUtils.AddLinesToMapping(result.Right, right, rest);
            return result;
        }
    }
}

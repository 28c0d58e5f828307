/*
 * Maps each pair of difference regions to one line position in the view where collapsed lines are
 * hidden. For each real start line, GetCollapsedPosition first asks the side's
 * ICollapsedLinesProvider for its collapsed line number, then looks that number up in a
 * VirtualMappingIndex built once per side from the VirtualLinesMapping. GetTargetPosition then
 * picks the left or right result for each pair. The returned list is parallel to regions.Left, one
 * position per region.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using XDiffGui.Drawing;

namespace XDiffGui
{
    public static class DiffPositions
    {
        public static List<int> GenerateDiffPositions(DiffRegions regions, VirtualLinesMapping mapping,
                                                      ICollapsedLinesProvider leftLines, ICollapsedLinesProvider rightLines)
        {
            // Both indexes are built once here and reused for every region in the loop below.
            VirtualMappingIndex leftIndex = new VirtualMappingIndex(mapping.Left);
            VirtualMappingIndex rightIndex = new VirtualMappingIndex(mapping.Right);

            var result = new List<int>();

            // regions.Left and regions.Right are read at the same index, so Right must have at
            // least as many entries as Left.
            for (int i = 0; i < regions.Left.Count; i++)
            {
                ColorTextRegion leftRegion = regions.Left[i];
                ColorTextRegion rightRegion = regions.Right[i];

                int pos = GetTargetPosition(leftLines, rightLines, leftIndex, rightIndex, leftRegion, rightRegion);

                result.Add(pos);
            }

            return result;
        }

        static int GetTargetPosition(ICollapsedLinesProvider leftLines, ICollapsedLinesProvider rightLines,
                                     VirtualMappingIndex leftIndex, VirtualMappingIndex rightIndex,
                                     ColorTextRegion leftRegion, ColorTextRegion rightRegion)
        {
            int leftPosition = GetCollapsedPosition(leftRegion.InitialLine, leftIndex, leftLines);
            int rightPosition = GetCollapsedPosition(rightRegion.InitialLine, rightIndex, rightLines);

            // When one side of the pair has no lines, only the other side's position can be used.
            if (rightRegion.LineCount == 0)
                // only for searching right
                return leftPosition;

            if (leftRegion.LineCount == 0)
                // only for searching left
                return rightPosition;

            return leftPosition == leftRegion.InitialLine ? leftPosition : rightPosition;
        }

        static int GetCollapsedPosition(int position, VirtualMappingIndex index, ICollapsedLinesProvider lines)
        {
            // The order matters: the real line is turned into a collapsed line number first, and
            // only that number is looked up in the virtual mapping.
            return index.GetLineIndex(lines.GetCollapsedLineNumber(position));
        }
    }
}

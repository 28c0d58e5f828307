using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    /// <summary>
    /// Builds the coloured regions used for inside-line highlighting of a conflict. The regions are
    /// keyed by zero-based line number in base, source and destination.
    /// </summary>
    internal static class RegionsInsideLineCalculator
    {
        internal static void CalculateRegionsInsideLines(
            FileConflict conflict,
            MergeInsideLineRegions insideLineRegions,
            ArgbColor srcInsideColor,
            ArgbColor dstInsideColor,
            ArgbColor baseInsideColor)
        {
            // First we calculate if there is a difference block in SRC that was moved to the diff
            // block of DST. In this case the priority is greater for SRC and the colours will be
            // changed. It means that the difference related with SRC won't be painted in the inside
            // line region than occupies the difference block in DST. Instead the DST difference is
            // going to be painted inside the line region than occupies in SRC.

            ArgbColor aux = baseInsideColor;
            ArgbColor priorityColor;

            if (conflict.SrcDifferencesBlocks != null && conflict.SrcDifferencesBlocks.Count > 0)
            {
                priorityColor = srcInsideColor;

                foreach (DifferencesBlock block in conflict.SrcDifferencesBlocks)
                {
                    CalculateRegionsInsideLines(
                        block, insideLineRegions.Base, insideLineRegions.Src, aux, priorityColor, true);
                }
            }

            if (conflict.DstDifferencesBlocks != null && conflict.DstDifferencesBlocks.Count > 0)
            {
                bool bCalculateBaseRegions = true;

                priorityColor = dstInsideColor;

                if (conflict.Type == FileConflictTypes.SrcMovedDifferencesBlock
                    && conflict.SrcDifferencesBlocks != null
                    && conflict.SrcDifferencesBlocks.Count > 0)
                {
                    // Because the blocks in DST were moved, the regions related with BASE
                    // will be calculated when SRC blocks are analysed (because the colours
                    // are going to be changed)
                    bCalculateBaseRegions = false;
                    priorityColor = srcInsideColor;
                }

                foreach (DifferencesBlock block in conflict.DstDifferencesBlocks)
                {
                    CalculateRegionsInsideLines(
                        block, insideLineRegions.Base, insideLineRegions.Dst,
                        aux, priorityColor, bCalculateBaseRegions);
                }
            }
        }

        /// <summary>
        /// Added lines are coloured whole on the compared side and removed lines whole in base.
        /// Modified lines are coloured word by word on both sides.
        /// </summary>
        static void CalculateRegionsInsideLines(
            DifferencesBlock block,
            Dictionary<int, List<ColorInsideLineTextRegion>> baseInfo,
            Dictionary<int, List<ColorInsideLineTextRegion>> compInfo,
            ArgbColor baseB,
            ArgbColor compB,
            bool bCalculateBaseRegions)
        {

            // A null or empty block adds no regions.
            if (block == null || block.Differences == null || block.Differences.Count == 0)
                return;

            foreach (ItemDiff difference in block.Differences)
            {
                switch (difference.DiffType)
                {
                    case DifferenceType.Added:
                        // Diff positions are one-based and the region maps are keyed zero-based,
                        // hence the minus one.
                        CalculateRegionsInsideLine(compInfo, compB,
                            difference.ComparePosition - 1, (IDiffLine)difference.NewData);
                        break;

                    case DifferenceType.Removed:
                        CalculateRegionsInsideLine(baseInfo, baseB,
                            difference.BasePosition - 1, (IDiffLine)difference.OldData);
                        break;

                    case DifferenceType.Modified:
                        CalculateRegionsInsideLine(difference,
                            baseInfo, compInfo, baseB, compB, bCalculateBaseRegions);
                        break;
                }
            }
        }

        static void CalculateRegionsInsideLine(
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            ArgbColor color,
            int line,
            IDiffLine diffLine)
        {
            // Trim the end for ignorewhitespaces comparison method
            // This prevents the diff line from covering the newlines
            //
            // The decrement of 1 is necessary to prevent from coloring outside the end of the line
            int endPosition = diffLine.Content.TrimEnd().Length - 1;

            // Validate for lines that are empty or only cointain withespaces
            // After TrimStart() or TrimEnd() "    " line is now "" with Length == 0
            // so if we decrement one it's Length == -1
            if (endPosition < 0)
                return;

            // Example: content "ab  " trims to "ab", so the region spans columns 0 to 1.
            AddDiffInsideLineRegion(insideLineRegions, line, 0, endPosition, color);
        }

        /// <summary>
        /// Merges the word differences of one modified line into contiguous ranges on each side. -2
        /// means no region is open yet, and -2 + 1 = -1 cannot match a start position of zero or
        /// more.
        /// </summary>
        static void CalculateRegionsInsideLine(
            ItemDiff difference,
            Dictionary<int, List<ColorInsideLineTextRegion>> baseInfo,
            Dictionary<int, List<ColorInsideLineTextRegion>> compInfo,
            ArgbColor baseB,
            ArgbColor compB,
            bool bCalculateBaseRegions)
        {
            int iBegBaseRegion = -2;
            int iEndBaseRegion = -2;
            int iBegCompRegion = -2;
            int iEndCompRegion = -2;

            if (difference.DifferencesInsideDiff == null)
                return;

            foreach (ItemDiff diff in difference.DifferencesInsideDiff)
            {
                // Anything but an addition has an old word in base, and anything but a removal has
                // a new word on the compared side, so a modification feeds both.
                if (diff.DiffType != DifferenceType.Added)
                {
                    Word word = diff.OldData as Word;

                    // Group contiguous words
                    if (word.InitialPosition == iEndBaseRegion + 1)
                    {
                        ;// Do nothing
                    }
                    else
                    {
                        // Store the current region if there is a gap with the next region
                        if (iEndBaseRegion != -2)
                        {
                            AddDiffInsideLineRegion(baseInfo,
                                difference.BasePosition - 1, iBegBaseRegion, iEndBaseRegion, baseB);
                        }

                        // Next region is beginning
                        iBegBaseRegion = word.InitialPosition;
                    }

                    // Extends the open region. For example, words at 4-6 and 7-9 merge into 4-9,
                    // while a following word at 11 stores 4-9 and opens a new region at 11.
                    iEndBaseRegion = word.EndPosition;
                }

                if (diff.DiffType != DifferenceType.Removed)
                {
                    Word word = diff.NewData as Word;

                    if (word.InitialPosition == iEndCompRegion + 1)
                    {
                        ;// Do nothing
                    }
                    else
                    {
                        if (iEndCompRegion != -2)
                        {
                            AddDiffInsideLineRegion(compInfo,
                                difference.ComparePosition - 1, iBegCompRegion, iEndCompRegion, compB);
                        }

                        iBegCompRegion = word.InitialPosition;
                    }

                    iEndCompRegion = word.EndPosition;
                }
            }

            // The loop only stores a region when it finds a gap, so the last open region on each
            // side is stored here.
            if (iBegBaseRegion != -2)
            {
                AddDiffInsideLineRegion(baseInfo,
                    difference.BasePosition - 1, iBegBaseRegion, iEndBaseRegion, baseB);
            }

            if (iBegCompRegion != -2)
            {
                AddDiffInsideLineRegion(compInfo,
                    difference.ComparePosition - 1, iBegCompRegion, iEndCompRegion, compB);
            }
        }


        /// <summary>
        /// Appends to the line's list, creating the list on first use. Regions keep insertion order
        /// and overlapping ones are not merged.
        /// </summary>
        static void AddDiffInsideLineRegion(
            Dictionary<int, List<ColorInsideLineTextRegion>> differencesInsideLines,
            int realLine,
            int initialPosition,
            int endPosition,
            ArgbColor color)
        {
            ColorInsideLineTextRegion difFileLineInside =
                new ColorInsideLineTextRegion(color, initialPosition, endPosition);

            List<ColorInsideLineTextRegion> listDiffInside;

            if (differencesInsideLines.TryGetValue(realLine, out listDiffInside))
            {
                listDiffInside.Add(difFileLineInside);
                return;
            }

            listDiffInside = new List<ColorInsideLineTextRegion>();
            listDiffInside.Add(difFileLineInside);
            differencesInsideLines.Add(realLine, listDiffInside);
        }
    }
}

/*
 * Reorders paired left/right diff regions by where they start in the virtual line space. Sort zips
 * the two lists index by index into pairs and sorts them with a comparer. The comparer maps each
 * region's initial line through one VirtualMappingIndex per side and breaks ties by real initial
 * line. The pairs are then unzipped into a new DiffRegions, so left and right entries stay at
 * matching indexes.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui.Semantic
{
    public static class DiffRegionsSorter
    {
        /// <summary>
        /// Right[i] is read for every index of Left, so Right must have at least as many entries as
        /// Left; extra right entries are not copied.
        /// </summary>
        public static DiffRegions Sort(VirtualLinesMapping mapping, DiffRegions diffRegions)
        {
            List<ColorTextRegionPair> regionPairs =
                new List<ColorTextRegionPair>(diffRegions.Left.Count);

            for (int i = 0; i < diffRegions.Left.Count; i++)
            {
                ColorTextRegionPair regionPair = new ColorTextRegionPair();
                regionPair.Left = diffRegions.Left[i];
                regionPair.Right = diffRegions.Right[i];
                regionPairs.Add(regionPair);
            }

            // List.Sort is not stable, so pairs that compare equal may change their relative
            // order.
            regionPairs.Sort(
                new ColorTextRegionPairByInitialLineComparer(mapping));

            DiffRegions sortedDiffRegions = new DiffRegions();

            foreach (ColorTextRegionPair diffPair in regionPairs)
            {
                sortedDiffRegions.Left.Add(diffPair.Left);
                sortedDiffRegions.Right.Add(diffPair.Right);
            }

            return sortedDiffRegions;
        }

        class ColorTextRegionPair
        {
            internal ColorTextRegion Left;
            internal ColorTextRegion Right;
        }

        class ColorTextRegionPairByInitialLineComparer : IComparer<ColorTextRegionPair>
        {
            VirtualMappingIndex mLeftMappingIndex;
            VirtualMappingIndex mRightMappingIndex;

            internal ColorTextRegionPairByInitialLineComparer(VirtualLinesMapping mapping)
            {
                mLeftMappingIndex = new VirtualMappingIndex(mapping.Left);
                mRightMappingIndex = new VirtualMappingIndex(mapping.Right);
            }

            public int Compare(ColorTextRegionPair xRegionPair, ColorTextRegionPair yRegionPair)
            {
                if (Object.ReferenceEquals(xRegionPair, yRegionPair))
                    return 0;

                // A null pair sorts before any non-null one.
                if (xRegionPair == null || yRegionPair == null)
                    return xRegionPair == null ? -1 : 1;

                int xInitialLine = GetReferenceInitialVirtualLine(
                    mLeftMappingIndex,
                    mRightMappingIndex,
                    xRegionPair.Left,
                    xRegionPair.Right);

                int yInitialLine = GetReferenceInitialVirtualLine(
                    mLeftMappingIndex,
                    mRightMappingIndex,
                    yRegionPair.Left,
                    yRegionPair.Right);

                // The virtual start line is the primary key; the real start line below only breaks
                // ties.
                if (xInitialLine != yInitialLine)
                    return xInitialLine > yInitialLine ? 1 : -1;

                int xRealInitialLine = GetReferenceInitialRealLine(xRegionPair);
                int yRealInitialLine = GetReferenceInitialRealLine(yRegionPair);

                if (xRealInitialLine > yRealInitialLine)
                    return 1;
                else if (yRealInitialLine > xRealInitialLine)
                    return -1;

                return 0;
            }

            /// <summary>
            /// Picks which side's virtual line stands for the pair. An empty left region (LineCount
            /// 0) uses the right's value and an empty right region uses the left's. Otherwise the
            /// left value is used only when GetLineIndex returned the left InitialLine unchanged.
            /// For example, if the left starts at 5 and its index gives 8, the right side's value
            /// is taken.
            /// </summary>
            int GetReferenceInitialVirtualLine(
                VirtualMappingIndex leftIndex,
                VirtualMappingIndex rightIndex,
                ColorTextRegion leftRegion,
                ColorTextRegion rightRegion)
            {
                int referenceLine1 = leftIndex.GetLineIndex(leftRegion.InitialLine);
                int referenceLine2 = rightIndex.GetLineIndex(rightRegion.InitialLine);

                if (leftRegion.LineCount == 0)
                    return referenceLine2;

                if (rightRegion.LineCount == 0)
                    return referenceLine1;

                return referenceLine1 == leftRegion.InitialLine
                    ? referenceLine1
                    : referenceLine2;
            }

            /// <summary>
            /// Ignores an empty side; otherwise takes the smaller start, so starts of 7 and 4 give
            /// 4.
            /// </summary>
            int GetReferenceInitialRealLine(ColorTextRegionPair regionPair)
            {
                if (regionPair.Left.LineCount == 0)
                    return regionPair.Right.InitialLine;

                if (regionPair.Right.LineCount == 0)
                    return regionPair.Left.InitialLine;

                return Math.Min(regionPair.Left.InitialLine, regionPair.Right.InitialLine);
            }
        }
    }
}

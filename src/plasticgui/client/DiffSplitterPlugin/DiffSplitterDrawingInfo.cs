/*
 * Holds what the splitter between the two text panes needs to draw its connections: the left and
 * right colored regions, the moved regions, flags for merge and semantic mode, and the current
 * lines. AreMovedRegions checks whether a pair of regions is one of the moved ones.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

using XDiffGui.Drawing;

namespace XDiffGui
{
    public class DiffSplitterDrawingInfo
    {
        public List<ColorTextRegion> Left { get; set; }
        public List<ColorTextRegion> Right { get; set; }
        public DiffRegions MovedRegions { get; set; }
        public bool IsMergeSplitter { get; set; }
        public bool IsSemanticDiff { get; set; }
        public CurrentLines CurrentLines { get; set; }

        /// <summary>
        /// Returns false at once outside semantic diff, so MovedRegions is never read in that mode.
        /// Otherwise a match on either side is enough: the left region matching a moved left
        /// region, or the right region matching a moved right one.
        /// </summary>
        public static bool AreMovedRegions(DiffSplitterDrawingInfo drawingInfo, TextRegion leftRegion, TextRegion rightRegion)
        {
            if (!drawingInfo.IsSemanticDiff)
                return false;

            foreach (ColorTextRegion movedRegion in drawingInfo.MovedRegions.Left)
            {
                // A match needs both InitialLine and EndLine to be equal; an overlap alone does
                // not count.
                if (movedRegion.InitialLine != leftRegion.InitialLine)
                    continue;

                if (movedRegion.EndLine != leftRegion.EndLine)
                    continue;

                return true;
            }

            foreach (ColorTextRegion movedRegion in drawingInfo.MovedRegions.Right)
            {
                if (movedRegion.InitialLine != rightRegion.InitialLine)
                    continue;

                if (movedRegion.EndLine != rightRegion.EndLine)
                    continue;

                return true;
            }

            return false;
        }
    }
}

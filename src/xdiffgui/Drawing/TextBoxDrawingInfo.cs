/*
 * Bundles what a text box needs to draw a diff: colored regions, in-line regions keyed by line, a
 * line mapping and the current lines, plus a per-line index of regions for quick lookup.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui.Drawing
{
    public class TextBoxDrawingInfo
    {
        public List<ColorTextRegion> Regions { get; private set; }
        public Dictionary<int, List<ColorInsideLineTextRegion>> InsideLineRegions { get; private set; }
        public List<int> Mapping { get; private set; }
        /// <summary>
        /// Only property with a public setter, so current lines can change after construction while
        /// the rest stays fixed.
        /// </summary>
        public CurrentLines CurrentLines { get; set; }

        public TextBoxDrawingInfo(
            List<ColorTextRegion> regions,
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            List<int> mapping,
            Dictionary<int, ColorTextRegion> regionsByLine)
        {
            Regions = regions;
            InsideLineRegions = insideLineRegions;
            Mapping = mapping;
            // The per-line index comes from the caller alongside the region list; only
            // GetTextRegion reads it.
            mRegionsByLine = regionsByLine;
        }

        // The region drawn on a line, null when none is.
        public ColorTextRegion GetTextRegion(int line)
        {
            ColorTextRegion result;
            return mRegionsByLine.TryGetValue(line, out result) ? result : null;
        }

        readonly Dictionary<int, ColorTextRegion> mRegionsByLine;
    }
}

/*
 * Static helpers that decide how a coloured text region's border is drawn: its thickness, its
 * colour, and whether top and bottom lines appear on a given line. Colours come from
 * ColorConfiguration.Value, except that a region's own BorderColor is used directly for the
 * current region. A single process-wide flag, set through SetShowUnselectedRegionsBorderLines,
 * controls whether regions that have no border colour and are not current still get border lines.
 */
using Codice.CM.Client.Differences.Graphic;

using XDiffGui.Semantic;

namespace XDiffGui.Drawing
{
    public static class AdornmentStyle
    {
        /// <summary>
        /// Both thicknesses are public, mutable and currently equal, so current and other regions
        /// draw at the same width unless one of them is reassigned.
        /// </summary>
        public static double CURRENT_REGION_LINE_THICKNESS = 1;
        public static double LINE_THICKNESS = 1;

        public static double GetBorderThickness(bool isCurrentRegion)
        {
            if (isCurrentRegion)
                return CURRENT_REGION_LINE_THICKNESS;

            return LINE_THICKNESS;
        }

        public static ArgbColor GetColorLine(ColorTextRegion region, bool isCurrentRegion)
        {
            if (isCurrentRegion)
            {
                if (region.BorderColor != null)
                    return region.BorderColor;

                return ColorConfiguration.Value.CurrentConflictBorderColor;
            }

            // A non-current region without its own colour uses the shared unselected colour. One
            // with a colour gets the colour that GetUnselectedColor derives from it.
            if (region.BorderColor == null)
                return ColorConfiguration.Value.UnselectedLineColor;

            return ColorConfiguration.Value.GetUnselectedColor(region.BorderColor);
        }

        /// <summary>
        /// True only when the region has no BorderColor and is not current, so a coloured region
        /// never counts as unselected.
        /// </summary>
        public static bool IsUnselectedRegion(ColorTextRegion region, bool isCurrentRegion)
        {
            if (region.BorderColor != null)
                return false;

            return !isCurrentRegion;
        }

        public static void SetShowUnselectedRegionsBorderLines(bool value)
        {
            mShowUnselectedRegionsBorderLines = value;
        }

        public static bool ShowRegionBorderLine(bool isUnselectedRegion)
        {
            return mShowUnselectedRegionsBorderLines || !isUnselectedRegion;
        }

        /// <summary>
        /// Gives a top border only on the region's first line. For conflict contributor regions,
        /// the line is dropped when the line above belongs to another contributor region, so
        /// touching contributor regions show no border between them. No region above counts as a
        /// boundary.
        /// </summary>
        public static bool HasTopLine(
            int currentLine,
            ColorTextRegion region,
            TextBoxDrawingInfo textboxDrawingInfo)
        {
            if (currentLine != region.InitialLine)
                return false;

            if (!region.IsConflictContributorRegion)
                return true;

            ColorTextRegion topLineRegion = textboxDrawingInfo.GetTextRegion(currentLine - 1);

            if (topLineRegion == null)
                return true;

            return !topLineRegion.IsConflictContributorRegion;
        }

        /// <summary>
        /// EndLine is exclusive, so the bottom line goes on EndLine - 1. For example, a region with
        /// InitialLine 10 and EndLine 13 gets its top line at 10 and its bottom line at 12, with
        /// the same contributor-neighbour rule applied to the line below.
        /// </summary>
        public static bool HasBottomLine(
            int currentLine,
            ColorTextRegion region,
            TextBoxDrawingInfo textboxDrawingInfo)
        {
            if (currentLine != region.EndLine - 1)
                return false;

            if (!region.IsConflictContributorRegion)
                return true;

            ColorTextRegion bottomLineRegion = textboxDrawingInfo.GetTextRegion(currentLine + 1);

            if (bottomLineRegion == null)
                return true;

            return !bottomLineRegion.IsConflictContributorRegion;
        }

        /// <summary>
        /// Starts false, so unselected regions show no border lines until the setter turns them on.
        /// </summary>
        static bool mShowUnselectedRegionsBorderLines = false;
    }
}

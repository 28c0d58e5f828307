/*
 * Recolors the regions that are drawn in the manual-conflict color so that they show the
 * manual-solved-conflict color instead. The three contributor lists and both sides of the
 * source-base and base-destination splitters are scanned. In contributor regions only the border
 * is matched and replaced. In splitter regions the fill is matched, and then both fill and border
 * are replaced. Colors are compared with Equals against the values in ColorConfiguration.Value at
 * the time of the call.
 */
using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    internal static class ManualSolvedConflictColorRegionsUpdater
    {
        internal static void UpdateRegions(MergeRegions regions, SplitterRegions splitterRegions)
        {
            UpdateContributorRegions(regions.Src);
            UpdateContributorRegions(regions.Base);
            UpdateContributorRegions(regions.Dst);
            UpdateSplitterRegions(splitterRegions.SrcBase.Left);
            UpdateSplitterRegions(splitterRegions.SrcBase.Right);
            UpdateSplitterRegions(splitterRegions.BaseDst.Left);
            UpdateSplitterRegions(splitterRegions.BaseDst.Right);
        }

        private static void UpdateContributorRegions(System.Collections.Generic.List<ColorTextRegion> regions)
        {
            foreach (ColorTextRegion region in regions)
            {
                // Regions with no border are skipped first, because the Equals call below is made
                // on the border itself.
                if (region.BorderColor == null)
                {
                    continue;
                }

                if (!region.BorderColor.Equals(
                    ColorConfiguration.Value.MergeManualConflictColor))
                {
                    continue;
                }

                region.BorderColor = ColorConfiguration.Value.MergeManualSolvedConflictColor;
            }
        }

        private static void UpdateSplitterRegions(System.Collections.Generic.List<ColorTextRegion> regions)
        {
            foreach (ColorTextRegion region in regions)
            {
                if (!region.Color.Equals(
                    ColorConfiguration.Value.MergeManualConflictColor))
                {
                    continue;
                }

                // Splitter regions are matched on their fill, but both fill and border are
                // switched so that the connector is drawn in one color.
                region.Color = ColorConfiguration.Value.MergeManualSolvedConflictColor;
                region.BorderColor =
                    ColorConfiguration.Value.MergeManualSolvedConflictColor;
            }
        }
    }
}

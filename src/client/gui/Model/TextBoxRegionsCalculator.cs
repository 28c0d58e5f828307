/*
 * Builds a map from line number to the one region to draw for that line. Invisible regions and
 * regions with neither fill nor border are skipped. Regions are processed in list order, so later
 * regions overwrite or merge with what earlier ones left on a line. Single-line regions become
 * border-only entries on their line. Multi-line regions cover the range from InitialLine up to,
 * but not including, EndLine.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class TextBoxRegionsCalculator
    {
        public static Dictionary<int, ColorTextRegion> BuildIndexedRegions(
            List<ColorTextRegion> regions)
        {
            Dictionary<int, ColorTextRegion> result = new Dictionary<int, ColorTextRegion>();

            foreach (ColorTextRegion region in regions)
            {
                if (!region.Visible)
                    continue;

                if (IsUnchangedRegion(region))
                    continue;

                if (region.IsSingleLineRegion)
                    BuildIndexedRegionsForSingleLineRegion(region, result);
                else
                    BuildIndexedRegionsForMultipleLineRegion(region, result);
            }

            return result;
        }

        static void BuildIndexedRegionsForSingleLineRegion(
            ColorTextRegion region,
            Dictionary<int, ColorTextRegion> indexedRegions)
        {
            // A single-line region without a border has nothing visible to draw. Otherwise it is
            // stored with an empty fill and replaces any earlier entry for that line.
            if (region.BorderColor == null)
                return;

            indexedRegions[region.InitialLine] = new ColorTextRegion(
                region.InitialLine,
                region.EndLine,
                ColorConfiguration.Value.EmptyColor,
                region.BorderColor);
        }

        static void BuildIndexedRegionsForMultipleLineRegion(
            ColorTextRegion region,
            Dictionary<int, ColorTextRegion> indexedRegions)
        {
            for (int line = region.InitialLine; line < region.EndLine; line++)
            {
                if (!indexedRegions.TryGetValue(line, out ColorTextRegion regionOnIndex))
                {
                    indexedRegions.Add(line, region);
                    continue;
                }

                if (IsDeletedRegionInConflict(regionOnIndex))
                {
                    indexedRegions[line] = new ColorTextRegion(
                        regionOnIndex.InitialLine,
                        IsEndBorderLine(line, region) ?
                            regionOnIndex.EndLine + 1 :
                            regionOnIndex.EndLine,
                        region.Color,
                        regionOnIndex.BorderColor);
                    continue;
                }

                // For identical spans the two are merged: the existing fill is kept unless it is
                // empty, and the existing border is kept unless it is null.
                if (IsSameRegion(region, regionOnIndex))
                {
                    indexedRegions[line] = new ColorTextRegion(
                        region.InitialLine,
                        region.EndLine,
                        regionOnIndex.Color == ColorConfiguration.Value.EmptyColor ? region.Color : regionOnIndex.Color,
                        regionOnIndex.BorderColor == null ? region.BorderColor : regionOnIndex.BorderColor);
                    continue;
                }

                // A region nested within the indexed one replaces it on this line.
                if (IsInnerRegion(region, regionOnIndex))
                {
                    indexedRegions[line] = region;
                    continue;
                }

                // In any other overlap, only a bordered region lying over a border-less one
                // changes the entry, and only on its first or last line. It adds its border there
                // and keeps the fill already present.
                if (region.BorderColor != null && regionOnIndex.BorderColor == null)
                {
                    if (IsBorderLine(line, region))
                    {
                        indexedRegions[line] =
                            new ColorTextRegion(region.InitialLine, region.EndLine, indexedRegions[line].Color, region.BorderColor);
                    }
                }
            }
        }

        static bool IsUnchangedRegion(ColorTextRegion region)
        {
            return region.Color == ColorConfiguration.Value.EmptyColor && region.BorderColor == null;
        }

        /// <summary>
        /// A deleted region is a region that uses a single line and paints only the border.
        /// The region is in conflict when there are more regions overlapped.
        /// </summary>
        static bool IsDeletedRegionInConflict(ColorTextRegion region)
        {
            return region.InitialLine == region.EndLine && region.BorderColor != null;
        }

        static bool IsSameRegion(ColorTextRegion sameRegionCandidate, ColorTextRegion region)
        {
            return sameRegionCandidate.InitialLine == region.InitialLine &&
                   sameRegionCandidate.EndLine == region.EndLine;
        }

        static bool IsInnerRegion(ColorTextRegion innerRegionCandidate, ColorTextRegion region)
        {
            return innerRegionCandidate.InitialLine >= region.InitialLine &&
                   innerRegionCandidate.EndLine <= region.EndLine;
        }

        static bool IsBorderLine(int line, ColorTextRegion region)
        {
            // The last covered line is EndLine - 1, because EndLine is exclusive.
            return line == region.InitialLine || line == region.EndLine - 1;
        }

        static bool IsEndBorderLine(int line, ColorTextRegion region)
        {
            return line == region.EndLine - 1;
        }
    }
}

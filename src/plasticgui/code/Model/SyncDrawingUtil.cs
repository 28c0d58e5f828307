/*
 * Merges per-line lists of colored inside-line regions from one int-keyed dictionary into another.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    internal static class ColorInsideLineTextRegionDictionaryExtension
    {
        internal static void AddRange(
            this Dictionary<int, List<ColorInsideLineTextRegion>> result,
            Dictionary<int, List<ColorInsideLineTextRegion>> insideRegions)
        {
            foreach (KeyValuePair<int, List<ColorInsideLineTextRegion>> colorInsideLineRegion
                in insideRegions)
            {
                List<ColorInsideLineTextRegion> regions;
                // For a key already in result, the incoming regions are appended to the list
                // result already holds, mutating that list.
                if (result.TryGetValue(colorInsideLineRegion.Key, out regions))
                {
                    regions.AddRange(colorInsideLineRegion.Value);
                    continue;
                }

                // A new key gets a fresh list rather than the incoming one, so later appends to
                // result leave insideRegions unchanged.
                regions = new List<ColorInsideLineTextRegion>();
                regions.AddRange(colorInsideLineRegion.Value);
                result.Add(colorInsideLineRegion.Key, regions);
            }
        }
    }
}

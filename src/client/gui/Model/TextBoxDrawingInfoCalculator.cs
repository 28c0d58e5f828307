/*
 * Packs the diff regions, inside-line regions and line mapping into a TextBoxDrawingInfo, together
 * with the per-line region index built by TextBoxRegionsCalculator.BuildIndexedRegions.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using XDiffGui.Drawing;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class TextBoxDrawingInfoCalculator
    {
        public static TextBoxDrawingInfo CalculateTextBoxDrawingInfo(
            List<ColorTextRegion> diffRegions,
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            List<int> mapping)
        {
            return new TextBoxDrawingInfo(diffRegions, insideLineRegions, mapping,
                TextBoxRegionsCalculator.BuildIndexedRegions(diffRegions));
        }
    }
}

/*
 * Shifts visible colored regions after lines change at initialLine by adding numLines, so a
 * negative value moves them up.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui
{
    public static class TextRegionModifier
    {
        public static void UpdateBelowTextRegions(
            List<ColorTextRegion> textRegions,
            int initialLine,
            int numLines)
        {
            foreach (ColorTextRegion textRegion in textRegions)
            {
                if (!textRegion.Visible)
                    continue;

                if (textRegion.InitialLine >= initialLine)
                    textRegion.InitialLine += numLines;

                if (textRegion.EndLine >= initialLine)
                    textRegion.EndLine += numLines;
            }
        }
    }
}

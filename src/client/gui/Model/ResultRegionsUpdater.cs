/*
 * Shifts stored highlight positions after text is inserted into the result view, so that the
 * colors stay on the same text. AddLines moves whole-line regions and re-keys the per-line
 * inside-line regions. AddChars moves the column ranges on a single line. Positions strictly after
 * the insertion point move, and positions at or before it stay.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class ResultRegionsUpdater
    {
        public static void AddLines(
            List<ColorTextRegion> regions,
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            int initialLine, int initialChar, int numLines)
        {
            UpdateLinesOfRegions(regions, initialLine, numLines);
            UpdateLinesOfInsideLineRegions(insideLineRegions, initialLine, initialChar, numLines);
        }

        public static bool AddChars(
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            int line, int initialChar, int numChars)
        {
            // When the line has no inside-line regions nothing is shifted, and false tells the
            // caller so.
            if (!insideLineRegions.TryGetValue(line, out List<ColorInsideLineTextRegion> insideLines))
                return false;

            UpdateColumnsOfInsideLineRegions(insideLines, initialChar, numChars);
            return true;
        }

        static void UpdateLinesOfRegions(List<ColorTextRegion> regions, int initialLine, int numLines)
        {
            foreach (TextRegion region in regions)
            {
                if (region.InitialLine > initialLine)
                {
                    region.InitialLine += numLines;
                }

                if (region.EndLine > initialLine)
                {
                    region.EndLine += numLines;
                }
            }
        }

        static void UpdateColumnsOfInsideLineRegions(
            List<ColorInsideLineTextRegion> insideLines, int initialChar, int numChars)
        {
            foreach (ColorInsideLineTextRegion region in insideLines)
            {
                // Columns follow the same strict rule. For example, with columns 4-9 and 3 chars
                // inserted at column 4, the result is 4-12.
                if (region.InitialColumn > initialChar)
                {
                    region.InitialColumn += numChars;
                }

                if (region.EndColumn > initialChar)
                {
                    region.EndColumn += numChars;
                }
            }
        }

        static void UpdateLinesOfInsideLineRegions(
            Dictionary<int, List<ColorInsideLineTextRegion>> insideLineRegions,
            int initialLine, int initialChar, int numLines)
        {
            // A separate dictionary is built because keys change while iterating. Shifting in
            // place could also collide with keys not yet moved. The result is then copied back
            // into the same instance so the caller's reference stays valid.
            Dictionary<int, List<ColorInsideLineTextRegion>> newInsideLineRegions =
                new Dictionary<int, List<ColorInsideLineTextRegion>>();

            foreach (KeyValuePair<int, List<ColorInsideLineTextRegion>> entry in insideLineRegions)
            {
                if (entry.Key == initialLine)
                {
                    // Remove the inside line regions that intersect with the added lines
                    newInsideLineRegions.Add(entry.Key, GetRegionsBeforeChar(entry.Value, initialChar));
                    // The list that is kept is not moved to a new line. Regions past initialChar
                    // on this line are dropped rather than shifted.
                    continue;
                }

                if (entry.Key > initialLine)
                {
                    newInsideLineRegions.Add(entry.Key + numLines, entry.Value);
                    continue;
                }

                newInsideLineRegions.Add(entry.Key, entry.Value);
            }

            insideLineRegions.Clear();
            insideLineRegions.AddRange(newInsideLineRegions);
        }

        static List<ColorInsideLineTextRegion> GetRegionsBeforeChar(
            List<ColorInsideLineTextRegion> regions, int character)
        {
            List<ColorInsideLineTextRegion> result = new List<ColorInsideLineTextRegion>();

            foreach (ColorInsideLineTextRegion region in regions)
            {
                // A region ending exactly at the character is kept. For example, with character 4,
                // EndColumn 4 stays and EndColumn 5 is dropped.
                if (region.EndColumn > character)
                    continue;

                result.Add(region);
            }

            return result;
        }
    }
}

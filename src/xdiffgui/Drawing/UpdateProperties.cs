/*
 * Tracks which lines mark the current difference or declaration so the drawing code can highlight
 * it. UpdateCurrentLines stores on the TextBoxDrawingInfo a CurrentLines built from the region at
 * the current difference index, or null when the index is out of range. CheckRegion then queries
 * that object and treats null as nothing being current. CurrentLines keeps start lines and
 * exclusive end lines, adding one to a DeclarationRange's end so both sources compare alike.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

using XDiffGui.Semantic;

namespace XDiffGui.Drawing
{
    public static class UpdateCurrentLines
    {
        public static void FromCurrentDifference(TextBoxDrawingInfo drawingInfo, int currentDifference)
        {
            // Negative indexes and indexes past the last region, including any index when Regions
            // is empty, clear the highlight instead of throwing.
            if (currentDifference >= drawingInfo.Regions.Count || currentDifference < 0)
            {
                drawingInfo.CurrentLines = null;
                return;
            }

            drawingInfo.CurrentLines = CurrentLines.From(drawingInfo.Regions[currentDifference]);
        }
    }

    public static class CheckRegion
    {
        public static bool IsCurrentDifferenceRegion(ColorTextRegion region, CurrentLines currentLines)
        {
            return currentLines != null &&
                   currentLines.IsCurrentRegion(region);
        }

        public static bool IsFirstLineRegion(ColorTextRegion region, CurrentLines currentLines)
        {
            return currentLines != null &&
                   currentLines.IsCurrentTopLine(region.InitialLine);
        }

        public static bool IsLastLineRegion(ColorTextRegion region, CurrentLines currentLines)
        {
            return currentLines != null &&
                   currentLines.IsCurrentBottomLine(region.EndLine);
        }
    }

    public class CurrentLines
    {
        List<int> mInitialLines;
        List<int> mEndLines;

        public static CurrentLines From(TextRegion textRegion)
        {
            if (textRegion == null)
                return null;

            return new CurrentLines(
                new List<int>() { textRegion.InitialLine },
                new List<int>() { textRegion.EndLine });
        }

        /// <summary>
        /// Contributor regions match on either boundary, so sharing just a start or an end with the
        /// current lines is enough. An empty region, whose InitialLine equals its EndLine, matches
        /// on its start alone. Other regions need both boundaries: current 4 to 7 matches region 4
        /// to 7 but not region 4 to 9.
        /// </summary>
        public bool IsCurrentRegion(ColorTextRegion region)
        {
            if (region.IsConflictContributorRegion)
            {
                return mInitialLines.Contains(region.InitialLine) ||
                       mEndLines.Contains(region.EndLine);
            }

            if (region.InitialLine == region.EndLine)
                return mInitialLines.Contains(region.InitialLine);
            return mInitialLines.Contains(region.InitialLine) &&
                   mEndLines.Contains(region.EndLine);
        }

        public bool IsCurrentTopLine(int line)
        {
            return mInitialLines.Contains(line);
        }

        public bool IsCurrentBottomLine(int line)
        {
            return mEndLines.Contains(line);
        }

        CurrentLines(List<int> initialLines, List<int> endLines)
        {
            mInitialLines = initialLines;
            mEndLines = endLines;
        }

        public static CurrentLines From(DeclarationRange declarationRange)
        {
            if (declarationRange == null)
                return null;

            return new CurrentLines(
                new List<int>() { declarationRange.StartLine },
                new List<int>() { declarationRange.EndLine + 1 });
        }

        /// <summary>
        /// Holds both declarations' boundaries at once. It returns null if either declaration is
        /// missing, so no half-built highlight is produced.
        /// </summary>
        public static CurrentLines From(
            DeclarationRange declarationRange1,
            DeclarationRange declarationRange2)
        {
            if (declarationRange1 == null || declarationRange2 == null)
                return null;

            return new CurrentLines(
                new List<int>() { declarationRange1.StartLine, declarationRange2.StartLine },
                new List<int>() { declarationRange1.EndLine + 1, declarationRange2.EndLine + 1 });
        }
    }
}

// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured
// ranges inside changed lines (lines from 0) (the whole line for an added or deleted one; the part between the
// common start and end for a changed one).
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    /// <summary>
    /// Colours the span between the common prefix and suffix of two lines, with their terminators
    /// left out. For example, "abc" against "aXc" gives columns 1 to 2 on both sides. A line out of
    /// range reads as empty and gets no region.
    /// </summary>
    public static class RegionsInsideLineCalculator
    {
        public static void CalculateRegionsInsideLine(
            Dictionary<int, List<ColorInsideLineTextRegion>> regions,
            IDiffComparable file, ArgbColor color, int line, object data)
        {
            string text = GetLine(file, line);
            if (text.Length > 0)
                Add(regions, line, new ColorInsideLineTextRegion(color, 0, text.Length));
        }

        public static void CalculateRegionsInsideLine(
            DiffInsideLineRegions regions,
            IDiffComparable leftFile, IDiffComparable rightFile,
            ArgbColor leftColor, ArgbColor rightColor,
            DiffCollection differencesInsideLine,
            int leftLine, int rightLine)
        {
            string left = GetLine(leftFile, leftLine);
            string right = GetLine(rightFile, rightLine);

            int start = 0;
            while (start < left.Length && start < right.Length && left[start] == right[start])
                start++;

            int end = 0;
            while (end < left.Length - start && end < right.Length - start &&
                   left[left.Length - 1 - end] == right[right.Length - 1 - end])
                end++;

            if (left.Length - end > start)
                Add(regions.Left, leftLine, new ColorInsideLineTextRegion(leftColor, start, left.Length - end));
            if (right.Length - end > start)
                Add(regions.Right, rightLine, new ColorInsideLineTextRegion(rightColor, start, right.Length - end));
        }

        static string GetLine(IDiffComparable file, int line)
        {
            if (line < 0 || line >= file.NumElements)
                return string.Empty;

            TextFile textFile = file as TextFile;
            string text = textFile != null ?
                textFile.GetString(line) :
                ((DiffComparableContent)file).GetTextRange(line, line);
            return text.TrimEnd('\r', '\n');
        }

        static void Add(
            Dictionary<int, List<ColorInsideLineTextRegion>> regions, int line, ColorInsideLineTextRegion region)
        {
            List<ColorInsideLineTextRegion> lineRegions;
            if (!regions.TryGetValue(line, out lineRegions))
            {
                lineRegions = new List<ColorInsideLineTextRegion>();
                regions.Add(line, lineRegions);
            }
            lineRegions.Add(region);
        }
    }
}

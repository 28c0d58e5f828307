// Stand-in for DiffsForMovedCalculator of the client's difference viewer (Codice.CM.Client.Differences.Graphic): the
// coloured parts of a moved item's row ("<old path><separator><new path>"), the parts of both paths that differ.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    /// <summary>
    /// Trims the common prefix and suffix, so "a/x.cs" to "a/y.cs" with separator " -&gt; " colours
    /// columns 2 to 3 as deleted and 12 to 13 as added.
    /// </summary>
    public static class DiffsForMovedCalculator
    {
        public static List<ColorInsideLineTextRegion> CalculateContiguousDiffsForMoved(
            string srcPath, string dstPath, string separator)
        {
            int start = 0;
            while (start < srcPath.Length && start < dstPath.Length && srcPath[start] == dstPath[start])
                start++;

            int end = 0;
            while (end < srcPath.Length - start && end < dstPath.Length - start &&
                   srcPath[srcPath.Length - 1 - end] == dstPath[dstPath.Length - 1 - end])
                end++;

            List<ColorInsideLineTextRegion> result = new List<ColorInsideLineTextRegion>();
            if (srcPath.Length - end > start)
                result.Add(new ColorInsideLineTextRegion(
                    ColorConfiguration.Value.DeletedColor, start, srcPath.Length - end));

            int dstColumn = srcPath.Length + separator.Length;
            if (dstPath.Length - end > start)
                result.Add(new ColorInsideLineTextRegion(
                    ColorConfiguration.Value.AddedColor, dstColumn + start, dstColumn + dstPath.Length - end));
            return result;
        }
    }
}

using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    public static class DifferenceOfRealLineProvider
    {
        public static int GetDifference(int realLine, List<ColorTextRegion> regions)
        {
            int difference = -1;
            if (regions == null)
                return difference;
            if (regions.Count == 0)
                return difference;
            
            for (int i = 0; i < regions.Count; i++)
            {
                if (realLine > regions[i].InitialLine && realLine <= regions[i].EndLine)
                    difference = i;
            }
            return difference;
        }
    }
}

using System.Collections.Generic;

using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    public class DifferencesByLocationComparer : IComparer<Difference>
    {
        public int Compare(Difference xDifference, Difference yDifference)
        {
            // Two nulls compare equal, and a single null on either side returns 1.
            if (xDifference == null && yDifference == null)
                return 0;

            if (xDifference == null || yDifference == null)
                return 1;

            if (xDifference.Equals(yDifference))
                return 0;

            int xStartLine = xDifference.Declaration.LocationSpan.StartLine;
            int yStartLine = yDifference.Declaration.LocationSpan.StartLine;
            if (xStartLine == yStartLine) {
                int xStartCol = xDifference.Declaration.LocationSpan.StartColumn;
                int yStartCol = yDifference.Declaration.LocationSpan.StartColumn;
                if (xStartCol == yStartCol)
                    return xDifference.Declaration.LocationSpan.EndLine > yDifference.Declaration.LocationSpan.EndLine ? -1 : 1;

                return xStartCol > yStartCol ? 1 : -1;
            }
           
            return xStartLine > yStartLine ? 1 : -1;
        }
    }
}

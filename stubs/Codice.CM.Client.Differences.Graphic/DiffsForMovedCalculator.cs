// Stand-in for DiffsForMovedCalculator of the client's difference viewer (Codice.CM.Client.Differences.Graphic), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public static class DiffsForMovedCalculator
    {
        public static List<ColorInsideLineTextRegion> CalculateContiguousDiffsForMoved(
            string srcPath, string dstPath, string separator)
        {
            throw new NotSupportedException("moved-path colouring is not stood in");
        }
    }
}

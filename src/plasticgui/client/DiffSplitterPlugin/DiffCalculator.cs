/*
 * Static holder of a nested Result class that pairs DiffDrawingInfo with SemanticDiffInfo; it has
 * no methods.
 */
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.SemanticMerge;

namespace XDiffGui
{
    public static class DiffCalculator
    {
        public class Result
        {
            public DiffDrawingInfo DiffDrawingInfo;
            public SemanticDiffInfo SemanticDiffInfo;
        }
    }
}

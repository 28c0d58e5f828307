// Stand-in for the product's text diff library (Codice.CM.Client.Differences.Graphic): the
// comparison method of the diff and merge tools, from "comparisonmethod" in mergetool.conf.
using System;

using Codice.Utils;

namespace Codice.CM.Client.Differences.Graphic
{
    public static class ComparisonMethodConfiguration
    {
        public static ComparisonMethodTypes DefaultComparisonMethod = ComparisonMethodTypes.RecognizeAll;

        public static ComparisonMethodTypes Load()
        {
            ComparisonMethodTypes result;
            string value = ConfigurationManager.GetEntry("mergetool.conf", "comparisonmethod");
            return Enum.TryParse(value, true, out result) ? result : DefaultComparisonMethod;
        }
    }
}

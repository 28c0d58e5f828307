// Stand-in for the product's text diff library (Codice.CM.Client.Differences): comparison method names.
using System;

namespace Codice.CM.Client.Differences
{
    public static class ComparisonMethod
    {
        public static bool TryGetTypeFromString(string value, ref ComparisonMethodTypes type)
        {
            ComparisonMethodTypes result;
            if (!Enum.TryParse(value, true, out result))
                return false;

            type = result;
            return true;
        }
    }
}

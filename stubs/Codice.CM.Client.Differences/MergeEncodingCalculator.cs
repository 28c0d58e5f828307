// Stand-in for the product's text diff library (Codice.CM.Client.Differences): the encoding a
// merge result is written in: the one a contributor changed to, else the base one.
using System.Text;

namespace Codice.CM.Client.Differences
{
    public static class MergeEncodingCalculator
    {
        public static Encoding CalculateResultEncoding(
            Encoding baseEncoding, Encoding srcEncoding, Encoding dstEncoding)
        {
            if (srcEncoding != null && !srcEncoding.Equals(baseEncoding))
                return srcEncoding;

            if (dstEncoding != null && !dstEncoding.Equals(baseEncoding))
                return dstEncoding;

            return baseEncoding ?? srcEncoding ?? dstEncoding;
        }

        // The encoding of a contributor file: the one it declares (a BOM), else the default one.
        public static Encoding GetContributorEncoding(string fileName, Encoding defaultEncoding)
        {
            Encoding detected = Codice.Client.Common.EncodingManager.GetEncoding(fileName);
            if (detected != null && detected.GetPreamble().Length > 0)
                return detected;
            return defaultEncoding ?? detected;
        }
    }
}

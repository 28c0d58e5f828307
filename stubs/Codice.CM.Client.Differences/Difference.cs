// Stand-in for the product's text diff library (Codice.CM.Client.Differences): one difference.
namespace Codice.CM.Client.Differences
{
    public class Difference
    {
        public int LeftStart;
        public int LeftLength;
        public int RightStart;
        public int RightLength;
    }
}

// Stand-in for the product's text diff library (Codice.CM.Client.Differences): lines moved from one place to another:
// their lines on the base and on the compared content (from 1, both included).
namespace Codice.CM.Client.Differences
{
    public class MoveBlock
    {
        public readonly DifferenceRange BaseRange;
        public readonly DifferenceRange CompareRange;

        public MoveBlock(DifferenceRange baseRange, DifferenceRange compareRange)
        {
            BaseRange = baseRange;
            CompareRange = compareRange;
        }
    }
}

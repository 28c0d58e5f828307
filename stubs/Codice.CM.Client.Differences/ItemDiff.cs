// Stand-in for the product's text diff library (Codice.CM.Client.Differences): one line of a block of differences, with its position (from 1) on the base and on the
// compared content and the text it had and has. The differences of a text diff are ItemDiffs too.
namespace Codice.CM.Client.Differences
{
    public class ItemDiff : Difference
    {
        public DifferenceType DiffType;
        public int BasePosition;
        public int ComparePosition;
        public object OldData;
        public object NewData;
        public DiffCollection DifferencesInsideDiff = new DiffCollection();
    }
}

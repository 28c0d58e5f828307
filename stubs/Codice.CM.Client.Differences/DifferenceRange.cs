// Stand-in for the product's text diff library (Codice.CM.Client.Differences): a range of lines.
namespace Codice.CM.Client.Differences
{
    public class DifferenceRange
    {
        public int StartLine;
        public int EndLine;

        public DifferenceRange(int startLine, int endLine)
        {
            StartLine = startLine;
            EndLine = endLine;
        }
    }
}

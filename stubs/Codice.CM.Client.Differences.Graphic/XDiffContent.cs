// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the two texts of a moved fragment, to be diffed.
namespace Codice.CM.Client.Differences.Graphic
{
    public class XDiffContent
    {
        public readonly string Left;
        public readonly string Right;

        public XDiffContent(string left, string right)
        {
            Left = left;
            Right = right;
        }
    }
}

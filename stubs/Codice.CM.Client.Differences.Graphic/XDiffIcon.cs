// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the icon of a moved text, at its first line on each pane.
namespace Codice.CM.Client.Differences.Graphic
{
    public class XDiffIcon
    {
        public readonly XDiffContent Content;
        public readonly int LeftLine;
        public readonly int RightLine;

        public XDiffIcon(XDiffContent content, int leftLine, int rightLine)
        {
            Content = content;
            LeftLine = leftLine;
            RightLine = rightLine;
        }
    }
}

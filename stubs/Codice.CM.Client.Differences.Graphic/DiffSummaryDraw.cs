// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): one mark of
// the summary bar, from a virtual line to another, in a colour.
namespace Codice.CM.Client.Differences.Graphic
{
    public class DiffSummaryDraw
    {
        public int TopLine;
        public int BottomLine;
        public ArgbColor Color;

        public DiffSummaryDraw(int topLine, int bottomLine, ArgbColor color)
        {
            TopLine = topLine;
            BottomLine = bottomLine;
            Color = color;
        }
    }
}

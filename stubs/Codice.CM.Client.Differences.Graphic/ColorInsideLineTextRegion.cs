// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): a coloured range of columns inside a line.
namespace Codice.CM.Client.Differences.Graphic
{
    public class ColorInsideLineTextRegion
    {
        public ArgbColor Color;
        public int InitialColumn;
        public int EndColumn;

        public ColorInsideLineTextRegion(ArgbColor color, int initialColumn, int endColumn)
        {
            Color = color;
            InitialColumn = initialColumn;
            EndColumn = endColumn;
        }
    }
}

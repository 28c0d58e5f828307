// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): a coloured range of lines, with the colour of its border.
namespace Codice.CM.Client.Differences.Graphic
{
    public class ColorTextRegion : TextRegion
    {
        public ArgbColor Color;
        public ArgbColor BorderColor;
        public bool IsConflictContributorRegion;

        public ColorTextRegion(int initialLine, int endLine, ArgbColor color)
            : this(initialLine, endLine, color, null)
        {
        }

        public ColorTextRegion(int initialLine, int endLine, ArgbColor color, ArgbColor borderColor)
            : base(initialLine, endLine)
        {
            Color = color;
            BorderColor = borderColor;
        }
    }
}

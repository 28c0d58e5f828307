// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): a range of lines, from InitialLine to EndLine (excluded).
namespace Codice.CM.Client.Differences.Graphic
{
    public class TextRegion
    {
        public int InitialLine;
        public int EndLine;
        public bool Visible = true;

        public TextRegion(int initialLine, int endLine)
        {
            InitialLine = initialLine;
            EndLine = endLine;
        }

        public int LineCount { get { return EndLine - InitialLine; } }

        public bool IsSingleLineRegion { get { return EndLine == InitialLine; } }
    }
}

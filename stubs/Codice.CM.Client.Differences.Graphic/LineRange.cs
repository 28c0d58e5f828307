// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the offsets of one line of a text, with and without its terminator.
namespace Codice.CM.Client.Differences.Graphic
{
    public class LineRange
    {
        public int StartOffset;
        public int EndOffset;
        public int EndOffsetIncludingLineTerminator;
    }
}

// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the lines shown by the two panes of a diff: one entry a shown line, holding the line of the
// file (from 1) or 0 for a blank line that keeps both panes aligned.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class VirtualLinesMapping
    {
        public List<int> Left = new List<int>();
        public List<int> Right = new List<int>();
    }
}

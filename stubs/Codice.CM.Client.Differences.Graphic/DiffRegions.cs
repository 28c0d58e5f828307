// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured regions of the two panes of a diff.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class DiffRegions
    {
        public List<ColorTextRegion> Left = new List<ColorTextRegion>();
        public List<ColorTextRegion> Right = new List<ColorTextRegion>();
    }
}

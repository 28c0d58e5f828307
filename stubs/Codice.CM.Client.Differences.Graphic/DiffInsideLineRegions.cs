// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured ranges inside the lines of the two panes of a diff, by line.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class DiffInsideLineRegions
    {
        public Dictionary<int, List<ColorInsideLineTextRegion>> Left = new Dictionary<int, List<ColorInsideLineTextRegion>>();
        public Dictionary<int, List<ColorInsideLineTextRegion>> Right = new Dictionary<int, List<ColorInsideLineTextRegion>>();
    }
}

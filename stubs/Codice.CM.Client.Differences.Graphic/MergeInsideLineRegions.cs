// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured ranges inside the lines of the merge panes and the result, by line.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class MergeInsideLineRegions
    {
        public Dictionary<int, List<ColorInsideLineTextRegion>> Src = new Dictionary<int, List<ColorInsideLineTextRegion>>();
        public Dictionary<int, List<ColorInsideLineTextRegion>> Base = new Dictionary<int, List<ColorInsideLineTextRegion>>();
        public Dictionary<int, List<ColorInsideLineTextRegion>> Dst = new Dictionary<int, List<ColorInsideLineTextRegion>>();
        public Dictionary<int, List<ColorInsideLineTextRegion>> Result = new Dictionary<int, List<ColorInsideLineTextRegion>>();
    }
}

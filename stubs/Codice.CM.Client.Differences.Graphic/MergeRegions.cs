// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured regions of the merge panes and the result.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class MergeRegions
    {
        public List<ColorTextRegion> Src = new List<ColorTextRegion>();
        public List<ColorTextRegion> Base = new List<ColorTextRegion>();
        public List<ColorTextRegion> Dst = new List<ColorTextRegion>();
        public List<ColorTextRegion> Result = new List<ColorTextRegion>();
    }
}

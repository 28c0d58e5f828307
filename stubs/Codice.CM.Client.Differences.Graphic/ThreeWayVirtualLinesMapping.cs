// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the lines shown by the three panes of a merge (see VirtualLinesMapping).
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class ThreeWayVirtualLinesMapping
    {
        public List<int> Src = new List<int>();
        public List<int> Base = new List<int>();
        public List<int> Dst = new List<int>();
    }
}

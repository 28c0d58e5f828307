// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the lines shown by the panes of a merge and by its result (see VirtualLinesMapping).
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class MergeVirtualLinesMapping : ThreeWayVirtualLinesMapping
    {
        public List<int> Result = new List<int>();
    }
}

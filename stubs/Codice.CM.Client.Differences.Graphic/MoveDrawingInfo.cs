// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the drawing info of moved text: the moved regions of both panes, the differences
// inside them and an icon a move.
using System.Collections.Generic;

namespace Codice.CM.Client.Differences.Graphic
{
    public class MoveDrawingInfo
    {
        public DiffRegions Regions = new DiffRegions();
        public DiffRegions DiffRegions = new DiffRegions();
        public DiffInsideLineRegions InsideLineRegions = new DiffInsideLineRegions();
        public List<XDiffIcon> XDiffIcons = new List<XDiffIcon>();
    }
}

// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the coloured regions of the splitters between the source and base panes and between the base
// and destination panes.
namespace Codice.CM.Client.Differences.Graphic
{
    public class SplitterRegions
    {
        public DiffRegions SrcBase = new DiffRegions();
        public DiffRegions BaseDst = new DiffRegions();
    }
}

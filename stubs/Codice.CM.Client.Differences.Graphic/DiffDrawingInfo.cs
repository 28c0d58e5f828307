// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the drawing info of a text diff: the coloured regions of both panes and their virtual lines.
namespace Codice.CM.Client.Differences.Graphic
{
    public class DiffDrawingInfo
    {
        public DiffRegions DiffRegions = new DiffRegions();
        public VirtualLinesMapping OriginalMapping = new VirtualLinesMapping();
        public MoveDrawingInfo MoveInfo = new MoveDrawingInfo();
    }
}

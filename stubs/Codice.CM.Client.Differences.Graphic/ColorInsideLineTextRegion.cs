// Stand-in for ColorInsideLineTextRegion of the client's difference viewer (Codice.CM.Client.Differences.Graphic), which is not part of this project.
namespace Codice.CM.Client.Differences.Graphic
{
    public class ColorInsideLineTextRegion
    {
    }
}

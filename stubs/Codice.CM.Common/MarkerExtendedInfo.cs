// Stand-in for MarkerExtendedInfo of the client core (Codice.CM.Common): a label with the data shown in the labels view.
namespace Codice.CM.Common
{
    public class MarkerExtendedInfo : MarkerInfo
    {
    }
}

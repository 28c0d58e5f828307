// Stand-in for Edition of the client core (Codice.CM.Common): the product edition a client runs as.
namespace Codice.CM.Common
{
    public enum Edition
    {
        Regular,
        Cloud,
        Dvcs
    }
}

// Stand-in for Edition of the client core (Codice): the product editions.
namespace Codice
{
    public enum Edition
    {
        Regular,
        Cloud,
        Dvcs
    }
}

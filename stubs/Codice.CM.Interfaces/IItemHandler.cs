// Stand-in for IItemHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
namespace Codice.CM.Interfaces
{
    public interface IItemHandler
    {
    }
}

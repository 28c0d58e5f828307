// Stand-in for IBranchHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
namespace Codice.CM.Interfaces
{
    public interface IBranchHandler
    {
    }
}

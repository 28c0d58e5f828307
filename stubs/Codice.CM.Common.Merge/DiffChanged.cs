// Stand-in for DiffChanged of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class DiffChanged : Difference
    {
    }
}

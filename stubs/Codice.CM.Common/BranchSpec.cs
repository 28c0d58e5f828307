// Stand-in for BranchSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class BranchSpec : RepObjectSpec
    {
        public string name;
    }
}

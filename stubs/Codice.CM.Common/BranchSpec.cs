// Stand-in for BranchSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class BranchSpec : ObjectSpec
    {
        public RepositorySpec repSpec;
        public string name;
    }
}

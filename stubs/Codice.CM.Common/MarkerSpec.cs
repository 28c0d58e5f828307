// Stand-in for MarkerSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class MarkerSpec : ObjectSpec
    {
        public RepositorySpec repSpec;
        public string name;
    }
}

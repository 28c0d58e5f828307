// Stand-in for RepObjectSpec of the client core (Codice.CM.Common): the spec of an object of a repository.
namespace Codice.CM.Common
{
    public class RepObjectSpec : ObjectSpec
    {
        public RepositorySpec repSpec;
    }
}

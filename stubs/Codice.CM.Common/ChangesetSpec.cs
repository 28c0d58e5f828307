// Stand-in for ChangesetSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class ChangesetSpec : RepObjectSpec
    {
        public long csNumber;
    }
}

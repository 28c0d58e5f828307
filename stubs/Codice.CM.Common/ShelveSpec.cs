// Stand-in for ShelveSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class ShelveSpec : RepObjectSpec
    {
        public long shNumber;
    }
}

// Stand-in for MarkerSpec of the client core (Codice.CM.Common): an object spec of a repository.
namespace Codice.CM.Common
{
    public class MarkerSpec : RepObjectSpec
    {
        public string name;
    }
}

// Stand-in for the product's client core (Codice.CM.Common): a repository name and its server.
namespace Codice.CM.Common
{
    public class RepositorySpec
    {
        public string Name;
        public string Server;
    }
}

// Stand-in for RepositoryType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum RepositoryType
    {
        FilterErased,
        Project,
        Rep
    }
}

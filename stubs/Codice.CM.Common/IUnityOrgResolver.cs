// Stand-in for IUnityOrgResolver of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public interface IUnityOrgResolver
    {
    }
}

// Stand-in for IPlasticWebRestApi of the client core (Codice.Client.Common.WebApi), which is not part of this project.
namespace Codice.Client.Common.WebApi
{
    public interface IPlasticWebRestApi
    {
        string GetDefaultCloudAlias();
    }
}

/*
 * Contract that exchanges one access token string for another, the service access token.
 */
namespace PlasticGui.DalnoRa.Auth
{
    public interface IAuthApiProvider
    {
        string ExchangeServiceAccessToken(string genesisAccessToken);
    }
}

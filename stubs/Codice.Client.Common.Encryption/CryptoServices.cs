// Stand-in for the product's client core (Codice.Client.Common.Encryption): password ciphering.
namespace Codice.Client.Common.Encryption
{
    public static class CryptoServices
    {
    }
}

// Stand-in for HashAlgorithmType of the client core (Codice.Utils), which is not part of this project.
namespace Codice.Utils
{
    public enum HashAlgorithmType
    {
        Md5,
        Sha256
    }
}

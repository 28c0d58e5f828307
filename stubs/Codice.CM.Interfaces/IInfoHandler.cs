// Stand-in for IInfoHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IInfoHandler
    {
        WebadminAddress GetWebadminPortAndProtocol();

        LicenseData GetLicenseData();

        void UpdateLicense(byte[] licenseData);

        string GetCustomClientMessage();

        void SetServerEncryption(string server, EnumCompressionType compressionType, string encryptedPassword);
    }
}

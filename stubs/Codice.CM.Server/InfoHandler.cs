// Stand-in for the info handler of the repository server (Codice.CM.Server): the message for the clients and the
// webadmin port of a server come from serverinfo.conf of the configuration folder ("<server>.message=text",
// "<server>.webadminport=port", "<server>.webadminssl=true"). The server holds no licence: it refuses to give
// licence data and to take a licence.
using System;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.Utils;

namespace Codice.CM.Server
{
    public class InfoHandler : IInfoHandler
    {
        public InfoHandler(string server)
        {
            mServer = server;
        }

        // The key the data sent to another server is encrypted with ("<server>.encryption.<other server>=").
        public void SetServerEncryption(string server, EnumCompressionType compressionType, string encryptedPassword)
        {
            ConfigurationManager.SetEntry(CONFIG_FILE, mServer + ".encryption." + server,
                compressionType + ":" + encryptedPassword);
            ConfigurationManager.Save(CONFIG_FILE);
        }

        public WebadminAddress GetWebadminPortAndProtocol()
        {
            int port;
            if (!int.TryParse(GetEntry("webadminport"), out port))
                return null;

            return new WebadminAddress(port, GetEntry("webadminssl") == "true");
        }

        public LicenseData GetLicenseData()
        {
            throw new CmException("LICENSE_NOT_AVAILABLE", new object[] { mServer });
        }

        public void UpdateLicense(byte[] licenseData)
        {
            throw new CmException("LICENSE_NOT_ACCEPTED", new object[] { mServer });
        }

        public string GetCustomClientMessage()
        {
            return GetEntry("message");
        }

        string GetEntry(string key)
        {
            return ConfigurationManager.GetEntry(CONFIG_FILE, mServer + "." + key);
        }

        readonly string mServer;

        const string CONFIG_FILE = "serverinfo.conf";
    }
}

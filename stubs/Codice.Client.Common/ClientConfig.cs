// Stand-in for ClientConfig of the client core (Codice.Client.Common): the client settings, kept as XML in
// client.conf of the user configuration folder.
using System;
using System.IO;
using System.Xml.Serialization;

using Codice.Utils;

namespace Codice.Client.Common
{
    public class ClientConfig
    {
        public static ClientConfig Get()
        {
            return mInstance;
        }

        public ClientConfigData GetClientConfigData()
        {
            string file = GetFile();

            if (!File.Exists(file))
                return new ClientConfigData();

            using (FileStream stream = File.OpenRead(file))
                return (ClientConfigData)mSerializer.Deserialize(stream);
        }

        static string GetFile()
        {
            return UserConfigFolder.GetConfigFile("client.conf");
        }

        static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(ClientConfigData));

        static readonly ClientConfig mInstance = new ClientConfig();

        public string GetDefaultServer()
        {
            throw new NotSupportedException("GetDefaultServer is not stood in");
        }

        public UserAction GetPendingChangesOnSwitchAction()
        {
            throw new NotSupportedException("GetPendingChangesOnSwitchAction is not stood in");
        }

        public bool DumpStackTrace()
        {
            throw new NotSupportedException("DumpStackTrace is not stood in");
        }

        public bool SetFilesAsReadOnly()
        {
            throw new NotSupportedException("SetFilesAsReadOnly is not stood in");
        }

        public void Save(ClientConfigData config)
        {
            using (FileStream stream = File.Create(GetFile()))
                mSerializer.Serialize(stream, config);
        }

        public static bool IsFIPSCompliant()
        {
            throw new NotSupportedException("IsFIPSCompliant is not stood in");
        }
    }
}

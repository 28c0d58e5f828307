using System;

namespace PlasticGui.Configuration.TeamEdition
{
    public class ConfigurationDialogUserAssistant
    {
        public void OnServerChanged(string server)
        {
            mProposedServer = server ?? string.Empty;

            if (string.IsNullOrEmpty(server))
                return;

            string port = ExtractPort(server);

            if (string.IsNullOrEmpty(port))
                return;

            int result;

            if (!int.TryParse(port, out result))
                return;

            if (IsSslServer(server))
                mSslPort = port;
            else
                mNonSslPort = port;
        }

        public void OnSslChanged(string server, bool sslEnabled)
        {
            if (string.IsNullOrEmpty(server))
            {
                mProposedServer = string.Empty;
                return;
            }

            string serverAddressWithoutProtocolAndPort =
                GetServerAddressWithoutProtocolAndPort(server);

            // Input such as ":8087" has no address part, so it is kept unchanged instead of
            // becoming a bare port.
            if (string.IsNullOrEmpty(serverAddressWithoutProtocolAndPort))
            {
                mProposedServer = server;
                return;
            }

            if (sslEnabled)
            {
                mProposedServer = string.Format("{0}{1}:{2}",
                    SSL_PROTOCOL, serverAddressWithoutProtocolAndPort, mSslPort);
                return;
            }

            mProposedServer = string.Format("{0}:{1}",
                serverAddressWithoutProtocolAndPort, mNonSslPort);
        }

        public string GetProposedServer()
        {
            return mProposedServer;
        }

        public bool IsSslServer(string server)
        {
            if (string.IsNullOrEmpty(server))
                return false;

            return server.StartsWith(SSL_PROTOCOL, StringComparison.InvariantCultureIgnoreCase);
        }

        string ExtractPort(string server)
        {
            string serverWithoutProtocol = RemoveProtocolFromServerSpec(server);

            if (string.IsNullOrEmpty(serverWithoutProtocol))
                return null;

            string portSeparator = ":";

            int firstIndexOfSeparator = serverWithoutProtocol.LastIndexOf(portSeparator);

            if (firstIndexOfSeparator <= -1)
                return null;

            if (firstIndexOfSeparator + 1 >= server.Length)
                return null;

            return serverWithoutProtocol.Substring(firstIndexOfSeparator + portSeparator.Length);
        }

        string GetServerAddressWithoutProtocolAndPort(string server)
        {
            if (string.IsNullOrEmpty(server))
                return server;

            // Any protocol ending in "://" is removed, then everything from the first colon on is
            // dropped, leaving only the host part.
            string[] splittedSpec =
                RemoveProtocolFromServerSpec(server).Split(':');

            return splittedSpec[0];
        }

        /// <summary>
        /// Returns the input unchanged when it contains no "://".
        /// </summary>
        string RemoveProtocolFromServerSpec(string serverSpec)
        {
            string protocolSeparator = "://";
            int indexOfSslSeparator = serverSpec.IndexOf(protocolSeparator);

            if (indexOfSslSeparator < 0)
                return serverSpec;

            return serverSpec.Substring(indexOfSslSeparator + protocolSeparator.Length);
        }

        string mProposedServer;
        string mSslPort = "8088";
        string mNonSslPort = "8087";
        const string SSL_PROTOCOL = "ssl://";
    }
}

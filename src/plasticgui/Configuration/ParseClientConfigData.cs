/*
 * Turns stored client configuration or a server profile into an immutable Data record of working
 * mode, server, user, password and cache server. FromData and FromProfile both delegate to Build,
 * which decides from the working mode and security configuration string how to extract the user
 * and password. Configured then tells whether enough was found to consider the client set up.
 */
using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.Configuration
{
    public static class ParseClientConfigData
    {
        /// <summary>
        /// Its private constructor forces creation through the factory methods, which fill the
        /// fields a given mode does not use with empty strings rather than null.
        /// </summary>
        public class Data
        {
            public readonly SEIDWorkingMode WorkingMode;
            public readonly string Server;
            public readonly string User;
            public readonly string Password;
            public readonly string CacheServer;

            /// <summary>
            /// Uses the name working mode with every string empty; this is what an unconfigured
            /// client yields.
            /// </summary>
            public static Data CreateEmpty()
            {
                return new Data(
                    SEIDWorkingMode.NameWorkingMode, string.Empty, string.Empty, string.Empty, string.Empty);
            }

            public static Data CreateFromServer(string server, string cacheServer)
            {
                return new Data(
                    SEIDWorkingMode.NameWorkingMode, server, string.Empty, string.Empty, cacheServer);
            }

            public static Data CreateFromServerAndWorkingMode(
                string server, SEIDWorkingMode mode, string cacheServer)
            {
                return new Data(mode, server, string.Empty, string.Empty, cacheServer);
            }

            public static Data CreateFromServerAndSSOWorkingMode(
                string server, string user, string cacheServer)
            {
                return new Data(
                    SEIDWorkingMode.SSOWorkingMode, server, user, string.Empty, cacheServer);
            }

            public static Data CreateFromServerAndOIDCWorkingMode(
                string server, string user, string cacheServer)
            {
                return new Data(
                    SEIDWorkingMode.OIDCWorkingMode, server, user, string.Empty, cacheServer);
            }

            public static Data CreateFromServerAndSAMLWorkingMode(
                string server, string user, string cacheServer)
            {
                return new Data(
                    SEIDWorkingMode.SAMLWorkingMode, server, user, string.Empty, cacheServer);
            }

            internal static Data Create(
                SEIDWorkingMode mode, string server, string user, string passwd, string cacheServer)
            {
                return new Data(mode, server, user, passwd, cacheServer);
            }

            /// <summary>
            /// Requires a non-empty server and user, and a password only when asked to. For
            /// example, server "srv:8087", user "u" and empty password gives true when no password
            /// is required and false when one is.
            /// </summary>
            public bool Configured(bool bIsPasswordRequired)
            {
                bool bIsConfigured =
                    !string.IsNullOrEmpty(Server) &&
                    !string.IsNullOrEmpty(User);

                if (!bIsPasswordRequired)
                    return bIsConfigured;

                return bIsConfigured && !string.IsNullOrEmpty(Password);
            }

            Data(
                SEIDWorkingMode mode, string server, string user, string passwd, string cacheServer)
            {
                WorkingMode = mode;
                Server = server;
                User = user;
                Password = passwd;
                CacheServer = cacheServer;
            }
        }

        /// <summary>
        /// An empty workspace server means an empty record. An empty working mode keeps the server
        /// and cache server but sets the name working mode. Otherwise the mode string is converted
        /// to the enum before Build is called.
        /// </summary>
        public static Data FromData(ClientConfigData configData)
        {
            if (string.IsNullOrEmpty(configData.WorkspaceServer))
                return Data.CreateEmpty();

            if (string.IsNullOrEmpty(configData.WorkingMode))
                return Data.CreateFromServer(configData.WorkspaceServer, configData.CacheServer);

            return Build(
                configData.WorkspaceServer,
                SEIDWorkingModeConverter.GetEnumWorkingMode(configData.WorkingMode),
                configData.SecurityConfig,
                configData.CacheServer);
        }

        /// <summary>
        /// Profiles carry no cache server here, so Build always receives an empty one.
        /// </summary>
        public static Data FromProfile(ServerProfile profile)
        {
            return Build(
                profile.Server,
                profile.WorkingMode,
                profile.SecurityConfig,
                string.Empty);
        }

        /// <summary>
        /// Checked in this order: an empty security config keeps only the server and mode; LDAP
        /// parses the user and password out of the config; SSO stores the whole config string as
        /// the user; any mode other than user-password keeps only the server and mode;
        /// user-password reads the current user's SEID data.
        /// </summary>
        static Data Build(
            string server,
            SEIDWorkingMode workingMode,
            string securityConfig,
            string cacheServer)
        {
            if (string.IsNullOrEmpty(securityConfig))
                return Data.CreateFromServerAndWorkingMode(server, workingMode, cacheServer);

            if (workingMode == SEIDWorkingMode.LDAPWorkingMode)
            {
                Codice.CM.SEIDInfo.LdapParameters ldapParams = Codice.CM.SEIDInfo.ConvertLdapParameter.FromSecurityConfigString(securityConfig);
                return Data.Create(
                    workingMode, server, ldapParams.username, ldapParams.password, cacheServer);
            }

            // For SSO the security configuration string itself becomes User, and Password stays
            // empty.
            if (workingMode == SEIDWorkingMode.SSOWorkingMode)
                return Data.CreateFromServerAndSSOWorkingMode(server, securityConfig, cacheServer);

            if (workingMode != SEIDWorkingMode.UPWorkingMode)
                return Data.CreateFromServerAndWorkingMode(server, workingMode, cacheServer);

            UserPasswordServices userPasswordServices =
                new UserPasswordServices(securityConfig);

            // SEID.Data is used as the user name and SEID.Password as the password.
            SEID seidData = userPasswordServices.GetCurrentUserSEIDData(false);

            return Data.Create(
                workingMode, server, seidData.Data, seidData.Password, cacheServer);
        }
    }
}

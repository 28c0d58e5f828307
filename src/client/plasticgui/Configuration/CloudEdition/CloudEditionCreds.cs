/*
 * Reads and writes the credentials kept in the client configuration for the local server.
 * GetFromClientConf reads the security config string and, depending on the configured working
 * mode, either parses an LDAP user and password out of it or keeps the whole string as the email.
 * Any failure while reading yields an empty Data instead of an exception. SaveToClientConf and
 * FillConfigData pass a Data on to the team edition configuration actions with the fixed server
 * "local". SaveCloudEditionCreds wraps the save so callers get a bool and the user sees the error.
 */
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.SEIDInfo;
using Codice.LogWrapper;
using System;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class CloudEditionCreds
    {
        /// <summary>
        /// Immutable holder: all three fields are readonly and are set only by the constructor.
        /// </summary>
        public class Data
        {
            public readonly string Email;
            public readonly string Password;
            public readonly SEIDWorkingMode WorkingMode;

            public Data(string email, string password, SEIDWorkingMode mode)
            {
                Email = email;
                Password = password;
                WorkingMode = mode;
            }

            /// <summary>
            /// Fallback used when reading the configuration fails: empty email and password in LDAP
            /// mode.
            /// </summary>
            internal static Data CreateEmpty()
            {
                return new Data(string.Empty, string.Empty, SEIDWorkingMode.LDAPWorkingMode);
            }
        }

        public static Data GetFromClientConf()
        {
            try
            {
                string securityConfig = GetSecurityConfig();

                SEIDWorkingMode wkMode = ClientConfig.Get().GetSEIDWorkingMode();

                // In LDAP mode the security config string holds both user and password, so it is
                // parsed; in every other mode the raw string is returned as Email with an empty
                // Password.
                if (wkMode == SEIDWorkingMode.LDAPWorkingMode)
                {
                    LdapParameters ldapParams = ConvertLdapParameter.FromSecurityConfigString(securityConfig);

                    return new Data(ldapParams.username, ldapParams.password, wkMode);
                }

                return new Data(securityConfig, string.Empty, wkMode);
            }
            catch (Exception ex)
            {
                // Errors from GetSecurityConfig arrive here after it has already logged them, so a
                // failed read produces two error entries; callers get an empty Data instead of an
                // exception.
                mLog.ErrorFormat(
                    "Can't get Cloud Edition configuration: {0}{1}",
                    ex.Message,
                    ex.StackTrace);

                return Data.CreateEmpty();
            }
        }

        internal static void SaveToClientConf(Data config)
        {
            // The server argument is always "local", so this only writes credentials for the local
            // server.
            TeamEdition.ConfigurationActions.SaveClientConfig(
                "local",
                config.WorkingMode,
                config.Email,
                config.Password);
        }

        public static void FillConfigData(Data cloudEditionConfig, ClientConfigData configData)
        {
            // A null Data leaves configData untouched.
            if (cloudEditionConfig == null)
                return;

            TeamEdition.ConfigurationActions.FillConfigData("local",
                cloudEditionConfig.WorkingMode, cloudEditionConfig.Email,
                cloudEditionConfig.Password, string.Empty, configData);
        }

        static string GetSecurityConfig()
        {
            try
            {
                string securityConfig = ClientConfig.Get().GetSecurityConfig();
                mLog.DebugFormat("Security config value retrieved");
                return securityConfig;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "An error occurred while trying to retrieve user's security config value: {0}",
                    ex.Message);
                mLog.DebugFormat("Stacktrace: {0}", ex.StackTrace);
                // Rethrows after logging so GetFromClientConf can fall back to empty credentials.
                throw;
            }
        }
        static ILog mLog = LogManager.GetLogger("CloudEditionConfiguration");
    }

    public class SaveCloudEditionCreds : ISaveCloudEditionCreds
    {
        /// <summary>
        /// Returns true when the save succeeds; on any exception the message is shown to the user
        /// and false is returned, so nothing propagates to the caller.
        /// </summary>
        bool ISaveCloudEditionCreds.ToClientConf(CloudEditionCreds.Data config)
        {
            try
            {
                CloudEditionCreds.SaveToClientConf(config);
                return true;
            }
            catch (Exception ex)
            {
                Codice.Client.Common.GuiMessage.ShowError(ex.Message);
            }

            return false;
        }
    }
}

/*
 * Builds server profiles and writes server, working mode and security configuration into the
 * client configuration file. Each save first reads the current configuration, falling back to
 * defaults if reading fails, changes only the fields named in its method, and writes the whole
 * record back.
 */
using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.Configuration.TeamEdition
{
    public static class ConfigurationActions
    {
        public static ServerProfile BuildProfile(
            string server, SEIDWorkingMode mode, string user, string password)
        {
            // The credentials are encoded into a security configuration string by
            // UserInfo.GetSecurityConfigStr before the profile is created.
            string securityConfig = UserInfo.GetSecurityConfigStr(
                mode, user, password);

            return ProfileManager.CreateProfile(
                server, mode, securityConfig);
        }

        /// <summary>
        /// Copies the working mode and security configuration of the given profile under the server
        /// name "local".
        /// </summary>
        public static ServerProfile BuildLocalServerProfile(ServerProfile profile)
        {
            return ProfileManager.CreateProfile(
                "local", profile.WorkingMode, profile.SecurityConfig);
        }

        public static void SaveClientConfig(
            string server, SEIDWorkingMode mode, string user, string password)
        {
            // Saves with an empty proxy, which overwrites any cache server already in the
            // configuration.
            SaveClientConfig(server, mode, user, password, string.Empty);
        }

        public static void SaveClientConfig(
            string server, SEIDWorkingMode mode, string user, string password, string proxy)
        {
            ClientConfigData configData = GetClientConfigData.
                FromConfigWithGuiDefaultsIfNotExists();

            FillConfigData(server, mode, user, password, proxy, configData);

            ClientConfig.Get().Save(configData);
        }

        public static void SaveProfileToClientConfig(ServerProfile profile)
        {
            ClientConfigData configData = GetClientConfigData.
                FromConfigWithGuiDefaultsIfNotExists();

            configData.WorkspaceServer = profile.Server;
            configData.WorkingMode = profile.WorkingMode.ToString();
            configData.SecurityConfig = profile.SecurityConfig;
            ClientConfig.Get().Save(configData);
        }

        public static void FillConfigData(
            string server,
            SEIDWorkingMode mode,
            string user,
            string password,
            string proxyServer,
            ClientConfigData configData)
        {
            // Language is filled from the current culture only when none is stored, so an existing
            // choice is kept.
            if (string.IsNullOrEmpty(configData.Language))
                configData.Language = GetLanguage.FromCurrentCulture();

            configData.WorkspaceServer = server;
            configData.WorkingMode = mode.ToString();
            configData.SecurityConfig = UserInfo.GetSecurityConfigStr(mode, user, password);
            // Always overwritten, so an empty proxy clears a previously saved cache server.
            configData.CacheServer = proxyServer;
        }

        /// <summary>
        /// Keeps the server and language that FillConfigData sets, but leaves the working mode and
        /// security configuration empty and the cache server cleared.
        /// </summary>
        public static void RemoveFromClientConfig(
            string server, SEIDWorkingMode mode, string user, string password)
        {
            ClientConfigData configData = GetClientConfigData.
                FromConfigWithGuiDefaultsIfNotExists();

            FillConfigData(server, mode, user, password, string.Empty, configData);

            configData.SecurityConfig = string.Empty;
            configData.WorkingMode = string.Empty;

            ClientConfig.Get().Save(configData);
        }

        /// <summary>
        /// Sets the three fields to null rather than to empty strings, unlike
        /// RemoveFromClientConfig.
        /// </summary>
        public static void ClearAuthInfoFromClientConfig()
        {
            ClientConfigData configData = GetClientConfigData.
                FromConfigWithGuiDefaultsIfNotExists();

            configData.WorkspaceServer = null;
            configData.WorkingMode = null;
            configData.SecurityConfig = null;

            ClientConfig.Get().Save(configData);
        }
    }
}

/*
 * Builds a ServerProfile from client configuration, using its workspace server, its working mode
 * converted to the enum form, and its security config.
 */
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class BuildWellKnownServerProfile
    {
        public static ServerProfile ForClientConfigData(
            ClientConfigData clientConfig)
        {
            return new ServerProfile(
                clientConfig.WorkspaceServer,
                SEIDWorkingModeConverter.GetEnumWorkingMode(
                    clientConfig.WorkingMode),
                clientConfig.SecurityConfig);
        }
    }
}

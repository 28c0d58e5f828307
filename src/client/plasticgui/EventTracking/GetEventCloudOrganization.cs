/*
 * Resolves the cloud organization info used for event tracking, from a server profile, from a
 * workspace or from the current workspace.
 */
using Codice.Client.Common;
using Codice.CM.Common;

using CodiceApp.EventTracking;

namespace PlasticGui.EventTracking
{
    public static class GetEventCloudOrganization
    {
        public static EventCloudOrganizationInfo Default()
        {
            // Default uses the client's default profile and, through FromServerProfile, the GUI's
            // configured default cloud server.
            return FromServerProfile(ClientConfig.Get().GetDefaultProfile());
        }

        public static EventCloudOrganizationInfo FromServerProfile(ServerProfile profile)
        {
            return Codice.Client.Common.EventTracking.GetCloudOrganization.FromServerProfile(
                profile, PlasticGuiConfig.Get().Configuration.DefaultCloudServer);
        }

        public static EventCloudOrganizationInfo FromCurrentWorkspace()
        {
            return FromWorkspace(Configuration.GetCurrentWorkspace.InfoFromConfig());
        }

        /// <summary>
        /// Falls back to Default when there is no workspace or its repository spec cannot be
        /// resolved; otherwise the organization comes from the repository spec.
        /// </summary>
        public static EventCloudOrganizationInfo FromWorkspace(WorkspaceInfo wkInfo)
        {
            if (wkInfo == null)
                return Default();

            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            if (repSpec == null)
                return Default();

            return Codice.Client.Common.EventTracking.GetCloudOrganization.FromRepSpec(repSpec);
        }
    }
}

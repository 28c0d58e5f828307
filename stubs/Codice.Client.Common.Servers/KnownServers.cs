// Stand-in for KnownServers of the client core (Codice.Client.Common.Servers): the servers recently used, kept in
// recentservers.conf of the user's configuration folder, newest first; combined with the servers of the saved
// profiles, of client.conf and the cloud organizations of the cloud profiles.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.Utils;

namespace Codice.Client.Common.Servers
{
    public static class KnownServers
    {
        public static void AddRecent(string server)
        {
            if (string.IsNullOrEmpty(server))
                return;

            string file = UserConfigFolder.GetConfigFile(RECENT_FILE);

            List<string> servers = new List<string>();
            servers.Add(server);

            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (!string.Equals(line, server, StringComparison.OrdinalIgnoreCase))
                        servers.Add(line);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, servers);
        }

        public static bool NeedsToQueryCloudServer()
        {
            return ProfilesConfig.GetPersistentProfiles().Exists(profile => profile.IsCloud());
        }

        public static List<string> GetCombined(
            List<string> extraServers, IPlasticWebRestApi restApi, ProfileManager profileManager)
        {
            List<string> result = new List<string>();

            string file = UserConfigFolder.GetConfigFile(RECENT_FILE);
            if (File.Exists(file))
                AddServers(result, File.ReadAllLines(file));

            if (extraServers != null)
                AddServers(result, extraServers);

            AddServers(result, new string[] { ClientConfig.Get().GetDefaultServer() });

            foreach (ServerProfile profile in ProfilesConfig.GetPersistentProfiles())
            {
                AddServers(result, new string[] { profile.Server });

                if (!profile.IsCloud())
                    continue;

                OrganizationsResponse response = restApi.GetCloudServers(
                    CmConnection.Get().BuildWebApiTokenForCloudEditionForUser(
                        profile.Server, profile.WorkingMode, profile.SecurityConfig));

                if (response.Error == null)
                    AddServers(result, response.CloudServers);
            }

            return result;
        }

        public static List<string> GetCombinedServersForRepositoryList(
            List<string> extraServers, IPlasticWebRestApi restApi, ProfileManager profileManager)
        {
            return GetCombined(extraServers, restApi, profileManager);
        }

        static void AddServers(List<string> result, IEnumerable<string> servers)
        {
            foreach (string server in servers)
            {
                if (string.IsNullOrEmpty(server) || server.StartsWith("*", StringComparison.Ordinal))
                    continue;

                if (!result.Exists(s => string.Equals(s, server, StringComparison.OrdinalIgnoreCase)))
                    result.Add(server);
            }
        }

        const string RECENT_FILE = "recentservers.conf";
    }
}

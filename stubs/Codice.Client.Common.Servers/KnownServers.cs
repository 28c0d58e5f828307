// Stand-in for KnownServers of the client core (Codice.Client.Common.Servers): the servers recently used, kept in
// recentservers.conf of the user's configuration folder, newest first.
using System;
using System.Collections.Generic;
using System.IO;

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

        const string RECENT_FILE = "recentservers.conf";
    }
}

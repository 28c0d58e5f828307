// Stand-in for ConvertNetworkPathToLocalPath of the client core (Codice.Client.Common): an administrative share of this machine (\\host\c$\dir) becomes its local path (c:\dir).
using System;

namespace Codice.Client.Common
{
    public static class ConvertNetworkPathToLocalPath
    {
        public static string ConvertIfNeeded(string path)
        {
            if (path == null || !path.StartsWith(@"\\"))
                return path;

            string[] parts = path.Substring(2).Split(new char[] { '\\' }, 3);

            if (parts.Length < 2 || !IsLocalHost(parts[0]))
                return path;

            if (parts[1].Length != 2 || parts[1][1] != '$')
                return path;

            return parts[1][0] + @":\" + (parts.Length > 2 ? parts[2] : string.Empty);
        }

        static bool IsLocalHost(string host)
        {
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }
    }
}

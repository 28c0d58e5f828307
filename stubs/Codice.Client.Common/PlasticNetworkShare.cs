// Stand-in for PlasticNetworkShare of the client core (Codice.Client.Common), which is not part of this project.
using System;

namespace Codice.Client.Common
{
    public static class PlasticNetworkShare
    {
        public static bool IsNetworkSharePath(string path)
        {
            return path.StartsWith(@"\\\\", StringComparison.Ordinal);
        }
    }
}

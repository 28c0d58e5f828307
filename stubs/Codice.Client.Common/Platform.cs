// Stand-in for Platform of the client core (Codice.Client.Common), which is not part of this project.
using System;

namespace Codice.Client.Common
{
    public static class Platform
    {
        public static string GetHomePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
    }
}

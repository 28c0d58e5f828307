// Stand-in for ProfilesConfig of the client core (Codice.Client.Common), which is not part of this project.
using System;

namespace Codice.Client.Common
{
    public static class ProfilesConfig
    {
        public static void SaveTemporaryProfile(ServerProfile profile)
        {
            throw new NotSupportedException("SaveTemporaryProfile is not stood in");
        }
    }
}

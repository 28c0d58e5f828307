// Stand-in for ProfilesConfig of the client core (Codice.Client.Common): the server profiles of this process.
using System;
using System.Collections.Generic;

namespace Codice.Client.Common
{
    public static class ProfilesConfig
    {
        public static void SaveTemporaryProfile(ServerProfile profile)
        {
            lock (mProfiles)
            {
                mProfiles.RemoveAll(p => string.Equals(p.Server, profile.Server, StringComparison.OrdinalIgnoreCase));
                mProfiles.Add(profile);
            }
        }

        public static ServerProfile GetProfileForServer(string server)
        {
            lock (mProfiles)
            {
                return mProfiles.Find(p => string.Equals(p.Server, server, StringComparison.OrdinalIgnoreCase));
            }
        }

        static readonly List<ServerProfile> mProfiles = new List<ServerProfile>();
    }
}

// Stand-in for ProfileManager of the client core (Codice.Client.Common): builds server profiles and keeps the
// temporary ones (checked in a dialog, not saved yet).
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class ProfileManager
    {
        public static ServerProfile CreateProfile(string server, SEIDWorkingMode workingMode, string securityConfig)
        {
            return new ServerProfile(server, workingMode, securityConfig);
        }

        public ServerProfile GetProfileForServer(string server)
        {
            return ProfilesConfig.GetProfileForServer(server);
        }

        public List<string> GetProfileServers()
        {
            return ProfilesConfig.GetPersistentProfiles().ConvertAll(profile => profile.Server);
        }

        public void SaveTemporaryProfile(ServerProfile profile)
        {
            ProfilesConfig.SaveTemporaryProfile(profile);
        }
    }
}

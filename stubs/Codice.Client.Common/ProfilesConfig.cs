// Stand-in for ProfilesConfig of the client core (Codice.Client.Common): the saved server profiles, one a line
// (server, working mode, security config) in profiles.conf of the user's configuration folder, and the temporary
// ones of the process.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Utils;

namespace Codice.Client.Common
{
    public static class ProfilesConfig
    {
        public static void SaveTemporaryProfile(ServerProfile profile)
        {
            lock (mTemporaryProfiles)
            {
                mTemporaryProfiles.RemoveAll(p => p.Name == profile.Name);
                mTemporaryProfiles.Add(profile);
            }
        }

        public static ServerProfile SaveProfile(
            string server, SEIDWorkingMode workingMode, string user, string clearPassword)
        {
            ServerProfile result = ProfileManager.CreateProfile(
                server, workingMode, UserInfo.GetSecurityConfigStr(workingMode, user, clearPassword));

            SaveProfile(result);
            return result;
        }

        public static void SaveProfile(ServerProfile profile)
        {
            List<ServerProfile> profiles = GetPersistentProfiles();
            profiles.RemoveAll(p => p.Name == profile.Name);
            profiles.Add(profile);
            Write(profiles);
        }

        public static void DeleteProfiles(List<ServerProfile> profilesToDelete)
        {
            List<ServerProfile> profiles = GetPersistentProfiles();
            foreach (ServerProfile profile in profilesToDelete)
                profiles.RemoveAll(p => p.Name == profile.Name);
            Write(profiles);
        }

        public static ServerProfile GetProfileForServer(string server)
        {
            ServerProfile result;
            TryGetPersistentProfileForServer(server, out result);
            return result;
        }

        public static bool TryGetPersistentProfileForServer(string server, out ServerProfile profile)
        {
            profile = GetPersistentProfiles().Find(
                p => string.Equals(p.Server, server, StringComparison.OrdinalIgnoreCase));
            return profile != null;
        }

        public static List<ServerProfile> GetPersistentProfiles()
        {
            List<ServerProfile> result = new List<ServerProfile>();
            string file = UserConfigFolder.GetConfigFile(PROFILES_FILE);

            if (!File.Exists(file))
                return result;

            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split('\t');
                if (fields.Length != 3)
                    continue;

                result.Add(ProfileManager.CreateProfile(
                    fields[0], SEIDWorkingModeConverter.GetEnumWorkingMode(fields[1]), fields[2]));
            }

            return result;
        }

        static void Write(List<ServerProfile> profiles)
        {
            List<string> lines = new List<string>();
            foreach (ServerProfile profile in profiles)
                lines.Add(string.Join("\t", profile.Server, profile.WorkingMode.ToString(), profile.SecurityConfig));

            File.WriteAllLines(UserConfigFolder.GetConfigFile(PROFILES_FILE), lines);
        }

        const string PROFILES_FILE = "profiles.conf";

        static readonly List<ServerProfile> mTemporaryProfiles = new List<ServerProfile>();
    }
}

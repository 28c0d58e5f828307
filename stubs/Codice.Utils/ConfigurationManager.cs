// Stand-in for the product's client core (Codice.Utils): reads "key=value" lines of a .conf file
// of the user's configuration folder (or of the path given, when it is rooted).
using System;
using System.Collections.Generic;
using System.IO;

namespace Codice.Utils
{
    public static class ConfigurationManager
    {
        public static string GetEntry(string configFile, string key)
        {
            string value;
            return Read(configFile).TryGetValue(key, out value) ? value : null;
        }

        public static bool HasEntryDefined(string configFile, string key)
        {
            return Read(configFile).ContainsKey(key);
        }

        // The file is read at each call, so there is nothing cached to reload.
        public static void ReloadFile(string configFile)
        {
        }

        static Dictionary<string, string> Read(string configFile)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string path = Path.IsPathRooted(configFile) ?
                configFile : UserConfigFolder.GetConfigFile(configFile);

            if (!File.Exists(path))
                return result;

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    continue;

                result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
            }
            return result;
        }
    }
}

// Stand-in for the product's client core (Codice.Utils): "key=value" lines of a .conf file of the user's
// configuration folder (or of the path given, when it is rooted), read once, changed in memory and saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Codice.Utils
{
    public static class ConfigurationManager
    {
        public static string GetEntry(string configFile, string key)
        {
            lock (mLock)
            {
                string value;
                return GetEntries(configFile).TryGetValue(key, out value) ? value : null;
            }
        }

        public static bool HasEntryDefined(string configFile, string key)
        {
            lock (mLock)
            {
                return GetEntries(configFile).ContainsKey(key);
            }
        }

        // The next read goes to the file again.
        public static void ReloadFile(string configFile)
        {
            lock (mLock)
            {
                mEntriesByFile.Remove(GetPath(configFile));
                foreach (string sectionKey in new List<string>(mSections.Keys))
                {
                    if (sectionKey.StartsWith(GetPath(configFile) + "|", StringComparison.Ordinal))
                        mSections.Remove(sectionKey);
                }
            }
        }

        public static bool GetBool(string configFile, string key)
        {
            bool result;
            return bool.TryParse(GetEntry(configFile, key), out result) && result;
        }

        public static int GetInt(string configFile, string key)
        {
            int result;
            return int.TryParse(GetEntry(configFile, key), NumberStyles.Integer,
                CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static double GetDouble(string configFile, string key)
        {
            double result;
            return double.TryParse(GetEntry(configFile, key), NumberStyles.Float,
                CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static void SetEntry(string configFile, string key, string value)
        {
            lock (mLock)
            {
                GetEntries(configFile)[key] = value ?? string.Empty;
            }
        }

        // A section holds the "section.key" entries of the file; it is written back by Save.
        public static ConfigurationSection GetSection(string configFile, string section)
        {
            lock (mLock)
            {
                string sectionKey = GetPath(configFile) + "|" + section;

                ConfigurationSection result;
                if (mSections.TryGetValue(sectionKey, out result))
                    return result;

                result = new ConfigurationSection();
                string prefix = section + ".";
                foreach (KeyValuePair<string, string> entry in GetEntries(configFile))
                {
                    if (entry.Key.StartsWith(prefix, StringComparison.Ordinal))
                        result.SetString(entry.Key.Substring(prefix.Length), entry.Value);
                }

                mSections.Add(sectionKey, result);
                return result;
            }
        }

        public static void SetEntry(string configFile, string section, string key, string value)
        {
            GetSection(configFile, section).SetString(key, value ?? string.Empty);
        }

        public static long GetLong(string configFile, string key, long defaultValue)
        {
            long result;
            return long.TryParse(GetEntry(configFile, key), out result) ? result : defaultValue;
        }

        public static void Save(string configFile)
        {
            lock (mLock)
            {
                string path = GetPath(configFile);
                Dictionary<string, string> entries = GetEntries(configFile);

                foreach (KeyValuePair<string, ConfigurationSection> section in mSections)
                {
                    if (!section.Key.StartsWith(path + "|", StringComparison.Ordinal))
                        continue;

                    string prefix = section.Key.Substring(path.Length + 1) + ".";
                    foreach (string key in new List<string>(entries.Keys))
                    {
                        if (key.StartsWith(prefix, StringComparison.Ordinal))
                            entries.Remove(key);
                    }
                    foreach (KeyValuePair<string, string> entry in section.Value.GetEntries())
                        entries[prefix + entry.Key] = entry.Value;
                }

                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> entry in entries)
                    lines.Add(entry.Key + "=" + entry.Value);

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path, lines);
            }
        }

        static Dictionary<string, string> GetEntries(string configFile)
        {
            string path = GetPath(configFile);

            Dictionary<string, string> result;
            if (mEntriesByFile.TryGetValue(path, out result))
                return result;

            result = Read(path);
            mEntriesByFile.Add(path, result);
            return result;
        }

        static Dictionary<string, string> Read(string path)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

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

        static string GetPath(string configFile)
        {
            return Path.IsPathRooted(configFile) ?
                configFile : UserConfigFolder.GetConfigFile(configFile);
        }

        static readonly Dictionary<string, Dictionary<string, string>> mEntriesByFile =
            new Dictionary<string, Dictionary<string, string>>();
        static readonly Dictionary<string, ConfigurationSection> mSections =
            new Dictionary<string, ConfigurationSection>();
        static readonly object mLock = new object();
    }
}

// Stand-in for the product's client core (Codice.Utils): reads "key=value" lines of a .conf file
// of the user's configuration folder (or of the path given, when it is rooted).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Selectors;
using Codice.CM.Common.Serialization.Replication;
using Codice.CM.Common.Tree;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Common.Workspaces;
using Codice.CM.Interfaces;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Acl;
using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.IssueTracker;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;
using Codice.Client.Common.Connection;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Locks;
using Codice.Client.IssueTracker;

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

        // SetEntry writes the file at once, so there is nothing left to save.
        public static void Save(string configFile)
        {
        }

        public static ConfigurationSection GetSection(string configFile, string section)
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            string prefix = section + SECTION_SEPARATOR;

            foreach (KeyValuePair<string, string> entry in Read(configFile))
            {
                if (entry.Key.StartsWith(prefix, StringComparison.Ordinal))
                    entries[entry.Key.Substring(prefix.Length)] = entry.Value;
            }

            return new ConfigurationSection(entries);
        }

        public static void SetEntry(string configFile, string section, string key, string value)
        {
            string path = Path.IsPathRooted(configFile) ?
                configFile : UserConfigFolder.GetConfigFile(configFile);

            Dictionary<string, string> entries = Read(configFile);
            entries[section + SECTION_SEPARATOR + key] = value;

            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> entry in entries)
                lines.Add(entry.Key + "=" + entry.Value);

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }

        const string SECTION_SEPARATOR = ":";

        public static bool GetBool(string filename, string cOMMIT_CALCULATE_MANUALLY_MOVED_KEY)
        {
            throw new NotSupportedException("GetBool is not stood in");
        }

        public static double GetDouble(string filename, string cOMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT)
        {
            throw new NotSupportedException("GetDouble is not stood in");
        }

        public static int GetInt(string filename, string cOMMENTS_HISTORY_SIZE)
        {
            throw new NotSupportedException("GetInt is not stood in");
        }

        public static void SetEntry(string configFile, string cLOUD_ORGANIZATION_KEY, string defaultCloudServer)
        {
            throw new NotSupportedException("SetEntry is not stood in");
        }
    }
}

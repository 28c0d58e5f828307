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
            string path = GetPath(configFile);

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

        public static void Save(string configFile)
        {
            // SetEntry writes the file at once, so there is nothing left to save.
        }

        public static bool GetBool(string filename, string cOMMIT_CALCULATE_MANUALLY_MOVED_KEY)
        {
            bool result;
            return bool.TryParse(GetEntry(filename, cOMMIT_CALCULATE_MANUALLY_MOVED_KEY), out result) && result;
        }

        public static double GetDouble(string filename, string cOMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT)
        {
            double result;
            return double.TryParse(GetEntry(filename, cOMMIT_MOVED_ALLOWED_CHANGES_PER_UNIT),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                out result) ? result : 0;
        }

        public static int GetInt(string filename, string cOMMENTS_HISTORY_SIZE)
        {
            int result;
            return int.TryParse(GetEntry(filename, cOMMENTS_HISTORY_SIZE), out result) ? result : 0;
        }

        public static void SetEntry(string configFile, string cLOUD_ORGANIZATION_KEY, string defaultCloudServer)
        {
            string path = GetPath(configFile);
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            string entry = cLOUD_ORGANIZATION_KEY + "=" + defaultCloudServer;

            int index = lines.FindIndex(line =>
                line.IndexOf('=') > 0 && line.Substring(0, line.IndexOf('=')).Trim() == cLOUD_ORGANIZATION_KEY);
            if (index >= 0)
                lines[index] = entry;
            else
                lines.Add(entry);

            File.WriteAllLines(path, lines);
        }
    }
}

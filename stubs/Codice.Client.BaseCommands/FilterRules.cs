// Stand-in for the client core's filter rule files (Codice.Client.BaseCommands): ignore.conf, cloaked.conf and
// hidden_changes.conf of a workspace's root and of the user's configuration folder, one rule a line: "/dir/file"
// (a path from the workspace root), "name" or "*.ext" (an item name anywhere), "!rule" (an exception); an item
// under a filtered directory is filtered too.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using Codice.Utils;

namespace Codice.Client.BaseCommands
{
    public static class FilterRules
    {
        public static string GetFile(FilterTypes type, FilterMode mode, WorkspaceInfo wkInfo)
        {
            string fileName = type == FilterTypes.Cloaked ? CLOAKED_FILE :
                type == FilterTypes.HiddenChanges ? HIDDEN_CHANGES_FILE : IGNORE_FILE;

            if (mode == FilterMode.Global)
                return UserConfigFolder.GetConfigFile(fileName);

            return Path.Combine(wkInfo.ClientPath, fileName);
        }

        public static bool Matches(FilterTypes type, string fullPath)
        {
            WorkspaceInfo wkInfo = WorkspaceStore.FindFromPath(fullPath);

            if (wkInfo == null)
                return false;

            string[] segments = WorkspaceLoadedTree.GetServerPath(wkInfo, fullPath).Split(
                new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);

            bool result = false;

            foreach (string rule in ReadRules(type, wkInfo))
            {
                if (rule.StartsWith("!"))
                {
                    if (MatchesItem(rule.Substring(1), segments, segments.Length))
                        return false;
                    continue;
                }

                for (int i = 1; i <= segments.Length && !result; i++)
                    result = MatchesItem(rule, segments, i);
            }

            return result;
        }

        static bool MatchesItem(string rule, string[] segments, int length)
        {
            if (rule.StartsWith("/"))
                return rule.TrimEnd('/') == "/" + string.Join("/", segments, 0, length);

            string pattern = "^" + Regex.Escape(rule).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(segments[length - 1], pattern);
        }

        static List<string> ReadRules(FilterTypes type, WorkspaceInfo wkInfo)
        {
            List<string> result = new List<string>();

            foreach (FilterMode mode in new FilterMode[] { FilterMode.CurrentWorkspace, FilterMode.Global })
            {
                string file = GetFile(type, mode, wkInfo);

                if (!File.Exists(file))
                    continue;

                foreach (string line in File.ReadAllLines(file))
                {
                    string rule = line.Trim();
                    if (rule.Length > 0 && !rule.StartsWith("#"))
                        result.Add(rule);
                }
            }

            return result;
        }

        const string IGNORE_FILE = "ignore.conf";
        const string CLOAKED_FILE = "cloaked.conf";
        const string HIDDEN_CHANGES_FILE = "hidden_changes.conf";
    }
}

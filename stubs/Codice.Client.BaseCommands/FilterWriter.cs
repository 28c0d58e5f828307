// Stand-in for FilterWriter of the client core (Codice.Client.BaseCommands): adds rules to, and removes them from, a filter rule file.
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class FilterWriter
    {
        public static void AddPatterns(string[] rules, FilterTypes type, FilterMode mode, WorkspaceInfo wkInfo)
        {
            List<string> lines = ReadLines(FilterRules.GetFile(type, mode, wkInfo));

            foreach (string rule in rules)
            {
                if (!lines.Contains(rule))
                    lines.Add(rule);
            }

            File.WriteAllLines(FilterRules.GetFile(type, mode, wkInfo), lines);
        }

        public static void RemovePatterns(string[] rules, FilterTypes type, FilterMode mode, WorkspaceInfo wkInfo)
        {
            List<string> lines = ReadLines(FilterRules.GetFile(type, mode, wkInfo));
            lines.RemoveAll(line => System.Array.IndexOf(rules, line.Trim()) >= 0);
            File.WriteAllLines(FilterRules.GetFile(type, mode, wkInfo), lines);
        }

        static List<string> ReadLines(string file)
        {
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }
    }
}

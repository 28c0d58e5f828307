// Stand-in for WkIgnoredFilesFilter of the client core (Codice.Client.BaseCommands): the rules of the ignore.conf
// at the workspace root. "/path" rules match from the root, "**/path" anywhere, "^regex" the item name, other
// rules ("name", "*.ext") any item name on the path; "!" negates a rule. Items under an ignored folder are ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Codice.Client.BaseCommands.Config;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    /// <summary>
    /// Reads the trimmed, non-comment lines of the root ignore.conf; the last matching rule
    /// decides, so "*.log" then "!keep.log" leaves keep.log not ignored, and a path no rule matches
    /// is not ignored.
    /// </summary>
    public class WkIgnoredFilesFilter
    {
        public static WkIgnoredFilesFilter CreateForWorkspace(
            IGlobalConfig globalConfig, WorkspaceInfo wkInfo, bool bUseCache)
        {
            string file = Path.Combine(wkInfo.ClientPath, "ignore.conf");
            List<string> rules = new List<string>();

            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string rule = line.Trim();
                    if (rule.Length > 0 && !rule.StartsWith("#"))
                        rules.Add(rule);
                }
            }

            return new WkIgnoredFilesFilter(wkInfo.ClientPath, rules);
        }

        public bool AreRulesDefined()
        {
            return mRules.Count > 0;
        }

        public bool IsIgnored(string path)
        {
            string relative = Path.GetRelativePath(mRoot, path).Replace('\\', '/');
            bool result = false;

            foreach (string rule in mRules)
            {
                bool negated = rule.StartsWith("!");
                if (Matches(negated ? rule.Substring(1) : rule, relative))
                    result = !negated;
            }

            return result;
        }

        WkIgnoredFilesFilter(string root, List<string> rules)
        {
            mRoot = root;
            mRules = rules;
        }

        static bool Matches(string rule, string relative)
        {
            string[] names = relative.Split('/');

            if (rule.StartsWith("/"))
                return Regex.IsMatch(relative, "^" + Glob(rule.Substring(1)) + "(/.*)?$");

            if (rule.StartsWith("**/"))
                return Regex.IsMatch(relative, "(^|/)" + Glob(rule.Substring(3)) + "(/.*)?$");

            if (rule.StartsWith("^"))
            {
                string pattern = rule.StartsWith("^*") ? "^.*" + rule.Substring(2) : rule;
                return Array.Exists(names, name => Regex.IsMatch(name, pattern));
            }

            return Array.Exists(names, name => Regex.IsMatch(name, "^" + Glob(rule) + "$"));
        }

        static string Glob(string rule)
        {
            return Regex.Escape(rule).Replace("\\*", "[^/]*").Replace("\\?", "[^/]");
        }

        readonly string mRoot;
        readonly List<string> mRules;
    }
}

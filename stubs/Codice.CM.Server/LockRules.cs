// Stand-in for the product's lock server configuration (lock.conf of the server): which files a checkout locks.
// Lines "rep:<name>" start the rules of a repository; the file name patterns (* and ?) after it apply to it
// (before any "rep:" line, to every repository). The file is read from the configuration folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Codice.Utils;

namespace Codice.CM.Server
{
    public static class LockRules
    {
        public const string LOCK_CONF_FILE = "lock.conf";

        public static bool IsLockable(string repositoryName, string path)
        {
            string fileName = System.IO.Path.GetFileName(path);

            foreach (string rule in GetRules(repositoryName))
            {
                if (Regex.IsMatch(fileName, "^" + Regex.Escape(rule).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                        RegexOptions.IgnoreCase))
                    return true;
            }

            return false;
        }

        // The rules of a repository are appended to the file under its own "rep:" line.
        public static void AddRule(string repositoryName, string rule)
        {
            File.AppendAllLines(UserConfigFolder.GetConfigFile(LOCK_CONF_FILE),
                new string[] { "rep:" + repositoryName, rule });
        }

        public static List<string> GetRules(string repositoryName)
        {
            List<string> result = new List<string>();
            string file = UserConfigFolder.GetConfigFile(LOCK_CONF_FILE);
            if (!File.Exists(file))
                return result;

            string ruleRepository = null;

            foreach (string line in File.ReadAllLines(file))
            {
                string rule = line.Trim();
                if (rule.Length == 0 || rule.StartsWith("#", StringComparison.Ordinal))
                    continue;

                if (rule.StartsWith("rep:", StringComparison.OrdinalIgnoreCase))
                {
                    ruleRepository = rule.Substring(4).Trim();
                    continue;
                }

                if (ruleRepository != null &&
                    !string.Equals(ruleRepository, repositoryName, StringComparison.OrdinalIgnoreCase))
                    continue;

                result.Add(rule);
            }

            return result;
        }
    }
}

/*
 * Adds missing ignore rules to the workspace's ignore.conf. ForVisualStudio and ForUnity get the
 * missing rules from their condition classes. WriteRules merges them with the file's existing
 * lines, and the view, when one is given, is refreshed afterwards.
 */
using System.IO;
using System.Collections.Generic;

using Codice.CM.Common;

using PlasticGui.Help.Conditions;

namespace PlasticGui.Help.Actions
{
    public static class AddIgnoreRules
    {
        public static void ForVisualStudio(WorkspaceInfo wkInfo, IRefreshableView view)
        {
            WriteRules(
                wkInfo.ClientPath, VisualStudioConditions.GetMissingIgnoredRules(wkInfo));

            if (view == null)
                return;

            view.Refresh();
        }

        public static void ForUnity(WorkspaceInfo wkInfo, IRefreshableView view)
        {
            WriteRules(
                wkInfo.ClientPath, UnityConditions.GetMissingIgnoredRules(wkInfo));

            if (view == null)
                return;

            view.Refresh();
        }

        public static void WriteRules(string wkPath, List<string> rules)
        {
            // An empty rule list leaves the file untouched; it is not even created.
            if (rules.Count == 0)
                return;

            string ignorePath = System.IO.Path.Combine(wkPath, "ignore.conf");

            // The whole file is read into a set and rewritten, so existing lines come back
            // trimmed, with blank and repeated lines dropped.
            HashSet<string> fileContent = ReadFileContent(ignorePath);

            AppendRules(rules, fileContent);

            WriteRulesToFile(ignorePath, fileContent);
        }

        static HashSet<string> ReadFileContent(string ignorePath)
        {
            HashSet<string> result = new HashSet<string>();

            // A missing file yields an empty set, and WriteRulesToFile then creates the file with
            // only the new rules.
            if (!File.Exists(ignorePath))
                return result;

            using (StreamReader reader = new StreamReader(ignorePath))
            {
                string line;

                while((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (line == string.Empty)
                        continue;

                    if (result.Contains(line))
                        continue;

                    result.Add(line);
                }
            }

            return result;
        }

        static void AppendRules(List<string> rules, HashSet<string> fileContent)
        {
            foreach (string rule in rules)
            {
                // Rules are compared after trimming, so " bin " and "bin" count as the same rule.
                // Blank rules are ignored.
                string trimmedRule = rule.Trim();

                if (string.IsNullOrEmpty(trimmedRule))
                    continue;

                if (fileContent.Contains(trimmedRule))
                    continue;

                fileContent.Add(trimmedRule);
            }
        }

        static void WriteRulesToFile(string ignorePath, HashSet<string> fileContent)
        {
            // The false argument overwrites the file instead of appending, which is why the
            // existing lines had to be read back first.
            using (StreamWriter writer = new StreamWriter(ignorePath, false))
            {
                foreach (string line in fileContent)
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}

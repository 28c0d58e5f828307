/*
 * Turns selected paths into distinct filter rule strings, by file name, by extension or by
 * workspace-relative path.
 */
using System.Collections.Generic;
using System.IO;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class FilterRulesGenerator
    {
        public static string[] GenerateRules(
            List<string> paths, string wkPath, FilterActions filterAction, FilterOperationType operation)
        {
            List<string> result = new List<string>();

            foreach (string path in paths)
            {
                string rule = GetRule(path, wkPath, filterAction);

                // Empty rules and repeats are dropped, keeping first-seen order; a.cs and b.cs by
                // extension both give "*.cs", added once.
                if (!string.IsNullOrEmpty(rule) && !result.Contains(rule))
                    result.Add(rule);
            }

            return result.ToArray();
        }

        static string GetRule(string path, string wkPath, FilterActions filterAction)
        {
            if (filterAction == FilterActions.ByName)
                return Path.GetFileName(path);

            if (filterAction == FilterActions.ByExtension)
                return Path.HasExtension(path) ? "*" + Path.GetExtension(path) : null;

            // Any other action gives a slash-separated path from the workspace root: wkPath c:\wk
            // and c:\wk\src\a.cs give "/src/a.cs".
            return "/" + Path.GetRelativePath(wkPath, path).Replace(Path.DirectorySeparatorChar, '/');
        }
    }
}

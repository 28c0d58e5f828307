/*
 * Builds the diff window title from the localized merge window title. When both symbolic names
 * share a path, that path is appended, giving "title - path".
 */
using Codice.Client.Common;

using MergetoolGui;

namespace XDiffGui
{
    public static class DiffWindowTitle
    {
        public static string GetWindowTitle(string leftSymbolicName, string rightSymbolicName)
        {
            string title = MergetoolLocalization.GetString(MergetoolLocalization.Name.MergeWindowTitle);

            string commonPath = SymbolicNameParser.GetCommonPath(leftSymbolicName, rightSymbolicName);

            // GetCommonPath returns null when the paths differ, so the plain title is used then.
            if (!string.IsNullOrEmpty(commonPath))
                return string.Format("{0} - {1}", title, commonPath);

            return title;
        }
    }
}

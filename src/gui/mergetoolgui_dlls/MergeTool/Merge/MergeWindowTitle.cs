/*
 * Builds the title bar text for the text and binary merge windows. Each public class passes its
 * own tool name to WindowTitle.Get, which uses the base contributor's symbolic name, cut at the
 * merge spec separator, and appends the progress text when progress is set.
 */
using Codice.CM.Client.Differences.Merge;

namespace MergetoolGui.Merge
{
    public static class BinaryMergeWindowTitle
    {
        public static string GetWindowTitle(MergeToolInfo toolInfo)
        {
            return WindowTitle.Get("Binary Mergetool", toolInfo);
        }
    }

    public static class MergeWindowTitle
    {
        public static string GetWindowTitle(MergeToolInfo toolInfo)
        {
            return WindowTitle.Get("Mergetool", toolInfo);
        }
    }

    internal class WindowTitle
    {
        internal static string Get(string toolName, MergeToolInfo toolInfo)
        {
            string paths = GetPathFromSymbolicName(
                toolInfo.Base.SymbolicName);

            // With no progress the title has two parts, "toolName - paths". Otherwise it has
            // three, "toolName - paths - total".
            if (toolInfo.Progress == null)
                return string.Format("{0} - {1}", toolName, paths);

            return string.Format("{0} - {1} - {2}", toolName,
                paths, toolInfo.Progress.GetTotalString());
        }

        static string GetPathFromSymbolicName(string symbolicName)
        {
            // A symbolic name with no separator (index -1) is used whole. Otherwise only the text
            // before the separator is kept; for a separator at index 5, Substring(0, 5) keeps the
            // first five characters.
            int index = MergeSpecFormatter.GetSeparatorIndex(symbolicName);

            if (index == -1)
                return symbolicName;

            return symbolicName.Substring(0, index);
        }
    }
}

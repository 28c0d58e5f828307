/*
 * Treats a workspace directory as empty when it holds nothing besides the .plastic entry.
 */
using System.IO;
using System.Linq;

namespace PlasticGui
{
    public static class WorkspaceContentChecker
    {
        public static bool IsEmpty(string wkPath)
        {
            // Only top-level entries are enumerated, so a file named .plastic is ignored too, and
            // a missing directory makes the enumeration throw.
            return !Directory.EnumerateFileSystemEntries(wkPath).Any(
                entry => Path.GetFileName(entry) != PLASTIC_FOLDER);
        }

        const string PLASTIC_FOLDER = ".plastic";
    }
}

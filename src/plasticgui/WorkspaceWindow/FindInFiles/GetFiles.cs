/*
 * Builds the list of diff entries that a find-in-files search will scan, based on the target
 * option: only the current entry, the visible entries, or all entries. For visible and all,
 * entries that share a path are collapsed to one. The remaining entries are then kept only if
 * their path ends with one of the configured extensions.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public static class GetFiles
    {
        internal static List<DiffViewEntry> ToSearch(
            IGetDiffViewEntries diffViewEntries, FindInFilesOptions findOptions)
        {
            // The current entry is returned as it is, skipping both deduplication and the
            // extension filter.
            if (findOptions.TargetFiles == EnumTargetFiles.Current)
                return new List<DiffViewEntry>() { diffViewEntries.GetCurrentEntry() };

            List<DiffViewEntry> entries =
                findOptions.TargetFiles == EnumTargetFiles.Visible ?
                    diffViewEntries.GetVisibleEntries() :
                    diffViewEntries.GetAllEntries();

            // Distinct keeps the first entry seen for each path. With two entries for a/b.cs, only
            // the earlier one survives.
            return FilterByExtension(
                entries.Distinct(new DiffViewEntryPathComparer()).ToList(),
                findOptions);
        }

        static List<DiffViewEntry> FilterByExtension(
            List<DiffViewEntry> result, FindInFilesOptions findOptions)
        {
            if (!findOptions.HasExtensionFilter)
                return result;

            List<DiffViewEntry> filteredResult = new List<DiffViewEntry>();

            foreach (DiffViewEntry diffViewEntry in result)
            {
                if (!HasMatchingExtension(diffViewEntry.Path, findOptions.Extensions))
                    continue;

                filteredResult.Add(diffViewEntry);
            }

            return filteredResult;
        }

        /// <summary>
        /// Uses a plain EndsWith on the whole path, which is case-sensitive. With extensions .cs
        /// and .txt, src/a.cs matches and src/a.CS does not.
        /// </summary>
        static bool HasMatchingExtension(string path, List<string> extensions)
        {
            foreach (string extension in extensions)
            {
                if (path.EndsWith(extension))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Compares entries by their exact path string and hashes that same string, so Equals and
        /// GetHashCode stay consistent for Distinct.
        /// </summary>
        class DiffViewEntryPathComparer : IEqualityComparer<DiffViewEntry>
        {
            public bool Equals(DiffViewEntry x, DiffViewEntry y)
            {
                return x.Path.Equals(y.Path);
            }

            public int GetHashCode(DiffViewEntry obj)
            {
                return obj.Path.GetHashCode();
            }
        }

        public interface IGetDiffViewEntries
        {
            List<DiffViewEntry> GetAllEntries();
            List<DiffViewEntry> GetVisibleEntries();
            DiffViewEntry GetCurrentEntry();
        }
    }
}

/*
 * Builds a MoveContributor for a diff entry from the entry's item id, its id@repository descriptor
 * string, its current path, a source path and the source and destination trees.
 */
using Codice.CM.Common;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.Tree;

namespace PlasticGui.Diff.Semantic
{
    public static class MoveContributorBuilder
    {
        public static MoveContributor Build(
            DiffViewEntry entry,
            MovedCodeReviewEntry movedEntry,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            return new MoveContributor(
                DiffViewEntryUtils.GetItemIdFromEntry(entry),
                DeclarationItemDescriptor.GetItemDescriptor(entry),
                entry.Path,
                GetSourcePath(entry, movedEntry),
                srcTree,
                dstTree);
        }

        static string GetSourcePath(DiffViewEntry entry, MovedCodeReviewEntry movedEntry)
        {
            // When there is no moved entry, the source path falls back to the entry's own path, so
            // source and destination paths are the same.
            if (movedEntry != null)
                return movedEntry.MovedFromPath;

            return entry.Path;
        }
    }
}

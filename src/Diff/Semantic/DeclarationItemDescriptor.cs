/*
 * Converts between a declaration's file identifier, written as an item id, an '@' separator and a
 * repository id, and a DiffViewEntryDescriptor that holds both ids. GetEntryDescriptor splits and
 * parses the identifier, and GetItemDescriptor builds the same shape back from a diff entry or
 * descriptor.
 */
using System;

using Codice.CM.Common;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.Client.Common;
using Codice.Tree;

namespace PlasticGui.Diff.Semantic
{
    public class DeclarationItemDescriptor : IDeclarationItemDescriptor
    {
        public long GetItemId(Declaration declaration)
        {
            return GetEntryDescriptor(declaration).ItemId;
        }

        public static DiffViewEntryDescriptor GetEntryDescriptor(Declaration declaration)
        {
            // Splitting on '@' must yield at least two parts. An identifier without the separator
            // yields one part, and reading parts[1] then throws.
            string[] parts = declaration.FileIdentifier.Split(SEPARATOR);

            DiffViewEntryDescriptor result = new DiffViewEntryDescriptor();

            // The first part must be a plain integer or long.Parse throws. For "42@x", ItemId
            // becomes 42 and "x" goes to RepIdParser.
            result.ItemId = long.Parse(parts[0]);
            result.RepId = RepIdParser.FromString(parts[1]);

            return result;
        }


        public static string GetItemDescriptor(DiffViewEntry entry)
        {
            DiffViewEntryDescriptor desc = DiffViewEntryUtils
                .GetItemDescriptorFromEntry(entry);

            return GetItemDescriptor(desc);
        }

        internal static string GetItemDescriptor(DiffViewEntryDescriptor entryDescriptor)
        {
            // Produces the format that GetEntryDescriptor splits, so the item id always comes
            // first and the repository id second.
            return string.Format("{0}{1}{2}",
                entryDescriptor.ItemId,
                SEPARATOR,
                entryDescriptor.RepId.ToString());
        }

        const char SEPARATOR = '@';
    }
}

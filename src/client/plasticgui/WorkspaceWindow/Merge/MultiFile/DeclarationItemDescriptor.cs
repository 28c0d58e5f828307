/*
 * Converts between entry item ids and file identifiers written as the item id, an '@' and the
 * repository id text.
 */
using Codice.CM.Common;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public class DeclarationItemDescriptor : IDeclarationItemDescriptor
    {
        public long GetItemId(Declaration declaration)
        {
            return GetItemDescriptor(declaration);
        }

        /// <summary>
        /// Parses the text before the first '@' as a long; a non-numeric prefix makes long.Parse
        /// throw.
        /// </summary>
        static long GetItemDescriptor(Declaration declaration)
        {
            string[] parts = declaration.FileIdentifier.Split(SEPARATOR);
            return long.Parse(parts[0]);
        }

        public static string GetItemDescriptor(RepId repId, long entryItemId)
        {
            return entryItemId + SEPARATOR.ToString() + repId.ToString();
        }

        const char SEPARATOR = '@';
    }
}

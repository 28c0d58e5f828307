/*
 * Maps a declaration to an item id stored as a long.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public interface IDeclarationItemDescriptor
    {
        long GetItemId(Declaration declaration);
    }
}

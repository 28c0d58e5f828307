/*
 * Contract that turns a Declaration into a header string.
 */
using Codice.Tree;

namespace XDiffGui.Semantic
{
    public interface IHeaderPrinter
    {
        string Print(Declaration declaration);
    }
}

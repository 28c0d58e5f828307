/*
 * Parser contract that turns a source code string into a TreeNode root.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public interface IParser
    {
        TreeNode Parse(string code);
    }
}

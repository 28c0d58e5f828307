/*
 * Parser contract that turns source code plus a location string into a TreeNode root.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public interface ILocationDependantParser
    {
        TreeNode Parse(string code, string location);
    }
}

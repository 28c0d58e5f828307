// Stand-in for TreeNode of the client core (Codice.CM.Common.Tree), which is not part of this project.
namespace Codice.CM.Common.Tree
{
    public class TreeNode
    {
    }
}

// Stand-in for TreeChangedNode of the client core (Codice.Client.Commands.Tree), which is not part of this project.
namespace Codice.Client.Commands.Tree
{
    public class TreeChangedNode
    {
    }
}

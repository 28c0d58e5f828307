// Stand-in for ITreeViewNode of the client core (Codice.Utils): a node of a tree shown in a view.
namespace Codice.Utils
{
    public interface ITreeViewNode
    {
        ITreeViewNode GetParent();

        int GetChildrenCount();

        ITreeViewNode GetChild(int position);

        int GetChildPosition(ITreeViewNode child);
    }
}

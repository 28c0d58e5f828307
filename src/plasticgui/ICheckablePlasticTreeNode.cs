/*
 * Tree node contract with check-state updates, a nullable IsChecked, and IsChangedNode.
 */
namespace PlasticGui
{
    public interface ICheckablePlasticTreeNode : IPlasticTreeNode
    {
        void UpdateCheckedState(bool isChecked);
        bool? IsChecked();
        bool IsChangedNode();
    }
}

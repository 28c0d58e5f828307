/*
 * Tree node contract adding check-state updates, a header text and a count of checked changes.
 */
namespace PlasticGui
{
    public interface ICheckablePlasticTreeCategory : IPlasticTreeNode
    {
        void UpdateCheckedState(bool isChecked);
        string GetHeaderText();
        int GetCheckedChangesCount();
    }
}

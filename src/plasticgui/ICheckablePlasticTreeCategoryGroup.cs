/*
 * Tree node contract adding check-state updates, a header text, and counts of checked and
 * partially checked categories.
 */
namespace PlasticGui
{
    public interface ICheckablePlasticTreeCategoryGroup : IPlasticTreeNode
    {
        void UpdateCheckedState(bool isChecked);
        string GetHeaderText();
        int GetCheckedCategoriesCount();
        int GetPartiallyCheckedCategoriesCount();
    }
}

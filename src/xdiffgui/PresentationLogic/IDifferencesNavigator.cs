/*
 * Contract to select a difference by index or to go to a line.
 */
namespace XDiffGui.Semantic
{
    public interface IDifferencesNavigator
    {
        void SetCurrentDifference(int difference);
        void GoToLine(int line);
    }
}

/*
 * Contract that maps an integer line to its collapsed line number.
 */
namespace XDiffGui
{
    public interface ICollapsedLinesProvider
    {
        int GetCollapsedLineNumber(int line);
    }
}

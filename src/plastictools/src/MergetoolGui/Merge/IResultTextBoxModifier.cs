/*
 * Contract that inserts text at a line or removes a run of lines from the result.
 */
namespace MergetoolGui.Merge
{
    public interface IResultTextBoxModifier
    {
        void InsertTextToResult(int line, string text);
        void RemoveResultTextBoxLines(int initialLine, int numLines);
    }
}

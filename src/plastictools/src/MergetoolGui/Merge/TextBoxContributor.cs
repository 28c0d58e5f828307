/*
 * Three text boxes: left, base and right.
 */
namespace MergetoolGui.Merge
{
    public enum TextBoxContributor
    {
        Left,
        Base,
        Right
    }
}
